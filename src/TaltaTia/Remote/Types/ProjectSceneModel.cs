/*
 * Serializable project scene record holding a project id, the room definitions and the last room
 * id. One constructor copies another instance and the other starts an empty project.
 */
using System;
using DORRATEC;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class ProjectSceneModel
    {
        public string projectId;
        public RoomDefinitionJson[] roomDefinition;
        public int lastRoomId;

        /// <summary>
        /// This is a shallow copy: the roomDefinition array is shared, so changes to its elements
        /// show in both instances.
        /// </summary>
        public ProjectSceneModel(ProjectSceneModel projectConfig)
        {
            this.projectId = projectConfig.projectId;
            this.roomDefinition = projectConfig.roomDefinition;
            this.lastRoomId = projectConfig.lastRoomId;
        }
        public ProjectSceneModel(string id)
        {
            this.projectId = id;
            // Starting with an empty array rather than null lets callers read Length without a
            // null check.
            this.roomDefinition = new RoomDefinitionJson[] { };
            this.lastRoomId = 0;
        }
    }
}

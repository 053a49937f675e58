using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes switching the room template undoable: Execute applies roomDef and Undo reapplies
    /// previousRoomDef, both through RoomManager with the same true flag; previousDefId is only
    /// written to the log.
    /// </summary>
    public class ChangeRoomTemplateCommand : Command
    {
        public RoomDefinition roomDef;
        public RoomDefinition previousRoomDef;

        public string defId;
        public string previousDefId;

        public override void Execute()
        {
            RoomManager.Instance.SetCurrentRoomTemplate(roomDef, true);
        }

        public override void Undo()
        {
            Debug.Log(previousDefId);
            RoomManager.Instance.SetCurrentRoomTemplate(previousRoomDef, true);
        }
    }
}

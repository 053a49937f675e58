using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Keeps a linear undo/redo history for the 2D room editor. currentCommandIndex counts the
    /// commands currently applied: entries below it can be undone, and entries at or above it can
    /// be redone. The factory methods build wall marker commands and send them to the private
    /// ExecuteCommand, which drops any redo tail, appends the new command and runs it. Ctrl+Z and
    /// Ctrl+Y in Update step the index back and forward.
    /// </summary>
    public class UndoRedoSystemRoomEditor : MonoBehaviour
    {
        private static UndoRedoSystemRoomEditor instance;

        public List<Command> commandsHistory = new List<Command>();
        public int currentCommandIndex = 0;

        public static UndoRedoSystemRoomEditor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UndoRedoSystemRoomEditor>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Example: with [A, B, C] and two undos the index is 1; a new D removes C and B from the
        /// end, leaving [A, D] with index 2 after it runs.
        /// </summary>
        private void ExecuteCommand(Command command)
        {
            for (int i = commandsHistory.Count - 1; i >= currentCommandIndex; i--)
            {
                commandsHistory.RemoveAt(i);
            }

            commandsHistory.Add(command);
            ExecuteCommand();
        }

        /// <summary>
        /// Serves both as redo and as the runner for new commands: it executes the entry at the
        /// index and moves past it, doing nothing when nothing is left to redo.
        /// </summary>
        public void ExecuteCommand()
        {
            if (currentCommandIndex < commandsHistory.Count)
            {
                commandsHistory[currentCommandIndex].Execute();
                currentCommandIndex++;
            }
        }

        /// <summary>
        /// The index moves back first so it points at the last applied command, which is then
        /// undone.
        /// </summary>
        public void UndoCommand()
        {
            if (currentCommandIndex > 0)
            {
                currentCommandIndex--;
                commandsHistory[currentCommandIndex].Undo();
            }
        }

        public void ClearCommandsHistory()
        {
            commandsHistory.Clear();

            currentCommandIndex = 0;
        }

        void Update()
        {
            // Shortcuts are read only while the RoomEdit2D state is active.
            if(!StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
            {
                return;
            }

            if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
            {
                // Z and Y are checked separately, so pressing both in one frame undoes and then
                // redoes.
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    UndoCommand();
                }
                if (Input.GetKeyDown(KeyCode.Y))
                {
                    ExecuteCommand();
                }
            }
        }


        public void ExecuteMoveWallMarkerCommand(UIFollowPoint uiFollowPoint, Vector2 newPos, Vector2 prevPos, Vector3 newWorldPos, Vector3 prevWorldPos)
        {
            var command = new MoveWallMarkerCommand()
            {
                marker = uiFollowPoint,
                markerId = uiFollowPoint.id,
                newPosition = newPos,
                newWorldPosition = newWorldPos,
                previousPosition = prevPos,
                previousWorldPosition = prevWorldPos
            };

            ExecuteCommand(command);
        }

        public void ExecuteAddWallMarkerCommand(Vector3 newWorldPos, Transform wallTransform)
        {
            var command = new AddWallMarkerCommand()
            {
                markerId = MeshCreator.instance.backWalls.FindIndex(x => x.transform == wallTransform) + 1,
                newWorldPosition = newWorldPos,
                wallTransform = wallTransform,
            };

            ExecuteCommand(command);
        }

        public void ExecuteRemoveWallMarkerCommand(int id)
        {
            // Same mapping as the wall marker commands: id 0 picks the last back wall. The point's
            // world location is read before the command runs so Undo can put it back.
            int index = id > 0 ? id - 1 : MeshCreator.instance.backWalls.Count - 1;

            var command = new RemoveWallMarkerCommand()
            {
                markerId = id,
                previousWorldPosition = UIRoomEditor.instance.followPoints[id].worldLocation,
                wallTransform = MeshCreator.instance.backWalls[index].transform
            };

            ExecuteCommand(command);
        }
    }
}

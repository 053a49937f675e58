/*
 * Keeps a linear undo/redo history of scene edits: adding, removing, moving and rotating drawings,
 * swapping room templates, repainting walls and changing mount heights. Each edit-specific public
 * helper snapshots the values its command needs into a new Command. It then hands that command to
 * the private ExecuteCommand, which drops any redo entries at or beyond currentCommandIndex,
 * appends the command and runs it. currentCommandIndex counts applied commands: undo steps it back
 * and calls Undo, while redo runs the entry at the index and advances it. Update binds Ctrl+Z and
 * Ctrl+Y to undo and redo outside 2D room editing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static RoomDefinition;

namespace DORRATEC.UndoRedo
{
    public class UndoRedoSystem : MonoBehaviour
    {

        /// <summary>
        /// Awake assigns this cached singleton. The getter falls back to searching the scene if it
        /// is read before any Awake has run.
        /// </summary>
        private static UndoRedoSystem instance;
        public static UndoRedoSystem Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UndoRedoSystem>();
                }
                return instance;
            }
        }

        void Awake()
        {
            // If several instances exist, the last one to wake becomes the singleton.
            instance = this;
        }


        /// <summary>
        /// Entries below currentCommandIndex are applied. Entries from the index onward have been
        /// undone and are available for redo.
        /// </summary>
        public List<Command> commandsHistory = new List<Command>();
        /// <summary>
        /// Ranges from 0 to commandsHistory.Count. For example, with 3 commands and two undos it is
        /// 1, so the next redo reruns commandsHistory[1].
        /// </summary>
        public int currentCommandIndex = 0;

        /// <summary>
        /// Copies the id, instance id, position, Euler rotation, mount height and offline details
        /// at call time. The command therefore holds the state as it was when the edit was
        /// recorded.
        /// </summary>
        public void ExecuteAddDrawingCommand(DrawingObject drawingObject)
        {
            AddDrawingCommand addDrawingCommand = new AddDrawingCommand();
            addDrawingCommand.drawingObject = drawingObject;
            addDrawingCommand.drawingId = drawingObject.drawing.id;
            addDrawingCommand.drawingInstanceId = drawingObject.drawingObjectInstanceId;
            addDrawingCommand.position = drawingObject.transform.position;
            addDrawingCommand.rotation = drawingObject.transform.eulerAngles;
            addDrawingCommand.offsetHeight = drawingObject.mainProduct.currentOffsetHeight;
            addDrawingCommand.IsOfflineDrawing = drawingObject.IsOfflineDrawing;
            addDrawingCommand.offlineProductName = drawingObject.offlineProductName;
            ExecuteCommand(addDrawingCommand);
        }

        /// <summary>
        /// Captures the same snapshot as the add helper, so the removed drawing's pose and identity
        /// remain with the command.
        /// </summary>
        public void ExecuteRemoveDrawingCommand(DrawingObject drawingObject)
        {
            RemoveDrawingCommand removeDrawingCommand = new RemoveDrawingCommand();
            removeDrawingCommand.drawingObject = drawingObject;
            removeDrawingCommand.drawingId = drawingObject.drawing.id;
            removeDrawingCommand.drawingInstanceId = drawingObject.drawingObjectInstanceId;
            removeDrawingCommand.position = drawingObject.transform.position;
            removeDrawingCommand.rotation = drawingObject.transform.eulerAngles;
            removeDrawingCommand.offsetHeight = drawingObject.mainProduct.currentOffsetHeight;
            removeDrawingCommand.IsOfflineDrawing = drawingObject.IsOfflineDrawing;
            removeDrawingCommand.offlineProductName = drawingObject.offlineProductName;
            ExecuteCommand(removeDrawingCommand);
        }

        public void ExecuteRemoveAllDrawingsCommand()
        {
            RemoveAllDrawingsCommand removeAllDrawingsCommand = new RemoveAllDrawingsCommand();
            // The scene's instance list is copied into a new list, so later changes to the
            // manager's list do not alter the set this command records.
            removeAllDrawingsCommand.drawingsInstancesRemoved = new List<SpecSceneModel.DrawingInstanceModel>(SpecSceneManager.Instance.drawingsInstancesInScene);
            ExecuteCommand(removeAllDrawingsCommand);
        }

        /// <summary>
        /// Unlike add and remove, the pose is not read from the transform. The caller supplies both
        /// the new pose and the pose to restore on undo.
        /// </summary>
        public void ExecuteMoveDrawingCommand(DrawingObject drawingObject, Vector3 position, Vector3 rotation, Vector3 previousPosition, Vector3 previousRotation)
        {
            MoveDrawingCommand moveDrawingCommand = new MoveDrawingCommand();
            moveDrawingCommand.drawingObject = drawingObject;
            moveDrawingCommand.drawingId = drawingObject.drawing.id;
            moveDrawingCommand.drawingInstanceId = drawingObject.drawingObjectInstanceId;
            moveDrawingCommand.position = position;
            moveDrawingCommand.rotation = rotation;
            moveDrawingCommand.previousPosition = previousPosition;
            moveDrawingCommand.previousRotation = previousRotation;
            ExecuteCommand(moveDrawingCommand);
        }

        /// <summary>
        /// The caller likewise supplies both rotations here. Position is not recorded, so only
        /// rotation is part of this command.
        /// </summary>
        public void ExecuteRotateDrawingCommand(DrawingObject drawingObject, Vector3 rotation, Vector3 previousRotation)
        {
            RotateDrawingCommand rotateDrawingCommand = new RotateDrawingCommand();
            rotateDrawingCommand.drawingObject = drawingObject;
            rotateDrawingCommand.drawingId = drawingObject.drawing.id;
            rotateDrawingCommand.drawingInstanceId = drawingObject.drawingObjectInstanceId;
            rotateDrawingCommand.rotation = rotation;
            rotateDrawingCommand.previousRotation = previousRotation;
            ExecuteCommand(rotateDrawingCommand);
        }

        /// <summary>
        /// Holds both the new and previous room definitions with their ids, so the command carries
        /// both sides of the template change.
        /// </summary>
        public void ExecuteChangeRoomTemplateCommand(RoomDefinition roomDef, RoomDefinition previousRoomDef, string defId, string previousDefId)
        {
            ChangeRoomTemplateCommand changeRoomTemplateCommand = new ChangeRoomTemplateCommand();
            changeRoomTemplateCommand.roomDef = roomDef;
            changeRoomTemplateCommand.previousRoomDef = previousRoomDef;
            changeRoomTemplateCommand.defId = defId;
            changeRoomTemplateCommand.previousDefId = previousDefId;
            ExecuteCommand(changeRoomTemplateCommand);
        }

        public void ExecuteChangeWallPaintMaterial(RoomSurface roomSurface, string roomSurfaceName, Color paintColor, Color previousPaintColor, MaterialTileObject previousMaterialTile)
        {
            ChangeWallPaintMaterialCommand changeWallPaintMaterialCommand = new ChangeWallPaintMaterialCommand();
            changeWallPaintMaterialCommand.roomSurface = roomSurface;
            changeWallPaintMaterialCommand.roomSurfaceName = roomSurfaceName;
            changeWallPaintMaterialCommand.paintColor = paintColor;
            changeWallPaintMaterialCommand.previousPaintColor = previousPaintColor;
            changeWallPaintMaterialCommand.previousMaterialTile = previousMaterialTile;
            // surfaceId is the index of the surface's GameObject in MeshCreator's surface list. It
            // is -1 when the object is not listed, as List.FindIndex returns.
            changeWallPaintMaterialCommand.surfaceId = MeshCreator.instance.meshSurfaces.FindIndex(x => (x == roomSurface.gameObject));
            ExecuteCommand(changeWallPaintMaterialCommand);
        }

        /// <summary>
        /// Records the new tile alongside both the previous paint colour and the previous tile, so
        /// either prior state is available to the command.
        /// </summary>
        public void ExecuteChangeWallTexturedMaterial(RoomSurface roomSurface, string roomSurfaceName, MaterialTileObject materialTile, Color previousPaintColor, MaterialTileObject previousMaterialTile)
        {
            ChangeWallTexturedMaterialCommand changeWallTexturedMaterialCommand = new ChangeWallTexturedMaterialCommand();
            changeWallTexturedMaterialCommand.roomSurface = roomSurface;
            changeWallTexturedMaterialCommand.roomSurfaceName = roomSurfaceName;
            changeWallTexturedMaterialCommand.materialTile = materialTile;
            changeWallTexturedMaterialCommand.previousPaintColor = previousPaintColor;
            changeWallTexturedMaterialCommand.previousMaterialTile = previousMaterialTile;
            changeWallTexturedMaterialCommand.surfaceId = MeshCreator.instance.meshSurfaces.FindIndex(x => (x == roomSurface.gameObject));
            ExecuteCommand(changeWallTexturedMaterialCommand);
        }

        /// <summary>
        /// This command uses its own field names (drawing, drawingID, instanceID), filled through
        /// an object initializer.
        /// </summary>
        public void ExecuteChangeMountOffsetHeightCommand(DrawingObject drawing, OffsetHeight offsetHeight, OffsetHeight previousOffsetHeight)
        {
            ChangeMountOffsetHeightCommand changeMountOffsetHeightCommand = new ChangeMountOffsetHeightCommand
            {
                drawing = drawing,
                drawingID = drawing.drawing.id,
                instanceID = drawing.drawingObjectInstanceId,
                offsetHeight = offsetHeight,
                previousOffsetHeight = previousOffsetHeight
            };
            ExecuteCommand(changeMountOffsetHeightCommand);
        }

        private void ExecuteCommand(Command command)
        {
            // Truncates the redo tail from the end backward. With 5 entries and index 3, entries 4
            // and then 3 are removed, leaving 3 before the new command is appended at index 3.
            for (int i = commandsHistory.Count - 1; i >= currentCommandIndex; i--)
            {
                commandsHistory.RemoveAt(i);
            }
            commandsHistory.Add(command);
            // The parameterless overload runs the command just appended and advances the index to
            // Count.
            ExecuteCommand();
        }

        /// <summary>
        /// Doubles as redo, and does nothing when no undone command remains at the index.
        /// </summary>
        public void ExecuteCommand()
        {
            if (currentCommandIndex < commandsHistory.Count)
            {
                commandsHistory[currentCommandIndex].Execute();
                ++currentCommandIndex;
            }
        }

        /// <summary>
        /// Decrements before undoing because the index points one past the last applied command. At
        /// 0 nothing happens.
        /// </summary>
        public void UndoCommand()
        {
            if (currentCommandIndex > 0)
            {
                --currentCommandIndex;
                commandsHistory[currentCommandIndex].Undo();
            }
        }

        /// <summary>
        /// Discards the history without undoing anything, so the scene keeps its current state.
        /// </summary>
        public void ClearCommandsHistory()
        {
            commandsHistory.Clear();
            currentCommandIndex = 0;
        }

        private void Update()
        {
            // Shortcuts are ignored entirely while the app is in the RoomEdit2D state.
            if (StateManager.Instance.isCurrentState(DORRATECState.RoomEdit2D))
                return;

            // Either Control key must be held. GetKeyDown reports Z or Y only on the frame the key
            // is pressed, so holding the keys does not repeat undo or redo.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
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
    }
}

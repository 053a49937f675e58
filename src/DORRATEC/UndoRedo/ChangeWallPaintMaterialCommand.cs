using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes repainting a room surface with a solid color undoable. Execute finds the surface by
    /// its index in MeshCreator's mesh surfaces, while Undo finds it by name through RoomManager.
    /// The earlier look is restored as a textured tile when previousMaterialTile is set, otherwise
    /// as previousPaintColor.
    /// </summary>
    public class ChangeWallPaintMaterialCommand : Command
    {
        public RoomSurface roomSurface;
        public string roomSurfaceName;
        public Color paintColor;
        public Color previousPaintColor;
        public MaterialTileObject previousMaterialTile;
        public int surfaceId;

        public override void Execute()
        {
            if (roomSurface == null)
            {
                roomSurface = MeshCreator.instance.meshSurfaces[surfaceId].GetComponent<RoomSurface>();
            }

            RoomManager.Instance.UpdateWallPaintMaterial(roomSurface, paintColor);
        }

        public override void Undo()
        {
            if (roomSurface == null)
            {
                roomSurface = RoomManager.Instance.GetCurrentRoomSurface(roomSurfaceName);
            }

            // previousMaterialTile takes priority, so a surface that was textured before the paint
            // returns to its tile rather than to a color.
            if (previousMaterialTile != null)
            {
                RoomManager.Instance.UpdateWallTexturedMaterial(roomSurface, previousMaterialTile);
            }
            else
            {
                RoomManager.Instance.UpdateWallPaintMaterial(roomSurface, previousPaintColor);
            }
        }
    }
}

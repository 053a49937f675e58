using DORRATEC.AssetProcessor;
using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Makes switching a room surface to a textured material tile undoable. Execute finds the
    /// surface in MeshCreator's mesh surfaces by surfaceId and applies materialTile. Undo finds it
    /// by roomSurfaceName instead when no reference is held.
    /// </summary>
    public class ChangeWallTexturedMaterialCommand : Command
    {
        public string roomSurfaceName;
        public RoomSurface roomSurface;
        public MaterialTileObject materialTile;
        public Color previousPaintColor;
        public MaterialTileObject previousMaterialTile;
        public int surfaceId;

        public override void Execute()
        {
            if (roomSurface == null)
            {
                roomSurface = MeshCreator.instance.meshSurfaces[surfaceId].GetComponent<RoomSurface>();
            }

            RoomManager.Instance.UpdateWallTexturedMaterial(roomSurface, materialTile);
        }

        public override void Undo()
        {
            if (roomSurface == null)
            {
                roomSurface = RoomManager.Instance.GetCurrentRoomSurface(roomSurfaceName);
            }

            // The previous state was either a tile or a plain color: a non-null
            // previousMaterialTile restores the tile, otherwise previousPaintColor is painted
            // back.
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

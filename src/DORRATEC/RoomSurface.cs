/*
 * Keeps one room mesh's paint, tiled material and colour state and swaps its renderer between
 * paint, tiled and cutout materials, taking defaults from RoomManager.Instance. Awake must run
 * first, because it caches the renderer and the starting layer that the other methods rely on.
 * Show hides the surface and its child objects by moving them onto the Mask layer, and IsVisible
 * reads that layer back. The tiled-material swaps read assignedMaterial, which the paint paths set
 * to null, so they only apply once a tile has been assigned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DORRATEC
{
    [System.Serializable]
    public class RoomSurface : MonoBehaviour, ICutoutObject
    {
        public List<Transform> childObjects = new List<Transform>();
        public Color assignedColor = Color.white;
        public surface assignedSurface;
        public Vector2 tilingScale;
        public MaterialTileObject assignedMaterial;
        /// <summary>
        /// Layer captured in Awake so that Show(true) can restore it after the surface has been on
        /// Mask.
        /// </summary>
        Layer originalLayer;
        public bool _requiresCutoutMaterial;

        Renderer _renderer;

        [System.Serializable]
        public enum surface { 
            wall,
            floor, 
            ceiling
        }

        private void Awake()
        {
            // Read before anything changes the layer, so this holds the scene's authored layer.
            originalLayer = (Layer)gameObject.layer;
            // Ensures an outline component exists; RoomTemplate.HideRoomSurfacesOutlines looks it
            // up on every surface.
            gameObject._GetOrAddComponent<GlowObjectCmd>();
            _renderer = GetComponent<MeshRenderer>();
            // Overrides any serialized value, so each surface starts out using cutout materials at
            // 1×1 tiling.
            _requiresCutoutMaterial = true;
            tilingScale = new Vector2(1, 1);
        }

        /// <summary>
        /// Resets the room material to its previous value
        /// </summary>
        public void ClearSurface()
        {
            RoomManager roomManager = RoomManager.Instance;
            if (roomManager == null) return;
            // The floor is recognised by object name rather than assignedSurface; it goes back to
            // the default floor tile instead of white paint.
            if (name == "Floor")
            {
                if (_renderer != null)
                {
                    _renderer.material = roomManager.defaultFloorMaterial.tileMaterial;
                }
                assignedMaterial = roomManager.defaultFloorMaterial;
                // Reapplies the current tilingScale, which still holds the last tiled material's
                // scale, for example (2,2).
                Utils.SetRendererMaterialTileScale(this.gameObject, tilingScale);
                return;
            }
            else
            if (_renderer != null)
            {
                // Any surface not named Floor goes back to white paint, using the cutout variant
                // when required.
                _renderer.material = _requiresCutoutMaterial ? roomManager.whitePaintCutoutMaterial : roomManager.whitePaintMaterial;
                _renderer.material?.SetColor("_BaseColor", roomManager.defaultWallColour);
            }

            assignedColor = roomManager.defaultWallColour;
            // A null material marks the surface as painted rather than tiled.
            assignedMaterial = null;
        }

        /// <summary>
        /// Hides or show the surface. This is used to optimize rendering the room scene.
        /// </summary>
        /// <param name="show"></param>
        public void Show(bool show)
        {
            // Hiding uses the Mask layer instead of deactivating, so IsVisible can tell the state
            // from the layer alone.
            gameObject.layer = (show) ? (int)originalLayer : (int)Layer.Mask;
            foreach (Transform root in childObjects)
            {
                foreach (Transform item in root.GetComponentsInChildren<Transform>())
                {
                    if (show)
                    {
                        // Nested surfaces get back their own original layer rather than this
                        // surface's cutout choice.
                        var surface = item.GetComponent<RoomSurface>(); // Do not modify child objects' layers per surface

                        if (surface != null)
                        {
                            item.gameObject.layer = (int)surface.originalLayer;
                        }
                        else
                        {
                            // Other children get a room layer picked by this surface's cutout
                            // flag, not their own earlier layer.
                            item.gameObject.layer = _requiresCutoutMaterial ? (int)Layer.RoomWithCutout : (int)Layer.RoomWithNoCutout;
                        }
                    }
                    else
                    {
                        item.gameObject.layer = (int)Layer.Mask;
                    }
                }
            }
        }

        /// <summary>
        /// Used in outlining to have a normal material when outlining the mask material.
        /// </summary>
        public void SwapToNormalMaterial()
        {
            if (_renderer != null)
            {
                _renderer.material =  assignedMaterial.tileMaterial;
            }
        }

        /// <summary>
        /// Swaps the material of the room to a mask shader one.
        /// </summary>
        public void SwapToCutoutReadyMaterial()
        {
            if (_renderer != null)
            {
                _renderer.material = assignedMaterial.cutoutMaterial;
            }
        }

        /// <summary>
        /// Accesses the background layer of the surface to see if it is showing.
        /// </summary>
        /// <returns></returns>
        public bool IsVisible()
        {
            // RoomTemplate.UpdateRoomSurfacesVisibility compares this with the camera-facing test
            // to avoid calling Show redundantly.
            return gameObject.layer!=(int)Layer.Mask;
        }

        /// <summary>
        /// Swaps geometry material to a white paint variation
        /// </summary>
        public void UpdateWallPaintMaterial(Color paintColor)
        {
            RoomManager roomManager = RoomManager.Instance;
            if (roomManager == null) return;

            if (_renderer)
            {
                _renderer.material = _requiresCutoutMaterial ? roomManager.whitePaintCutoutMaterial : roomManager.whitePaintMaterial;
                _renderer.material.SetColor("_BaseColor", paintColor);
            }
            assignedColor = paintColor;
            // Clearing the tile means a later SwapToNormalMaterial has no tile to use until
            // UpdateWallTexturedMaterial runs again.
            assignedMaterial = null;
        }

        /// <summary>
        /// Swaps geometry material to a textured variation.
        /// </summary>
        public void UpdateWallTexturedMaterial(MaterialTileObject materialTile)
        {
            if (RoomManager.Instance == null) return;
            if (_renderer != null)
            {
                //Set the material and the tile scale for the renderer and the room's data.
                assignedMaterial = materialTile;
                // The tile material's own texture scale becomes this surface's tiling, so
                // ClearSurface reapplies it later.
                tilingScale = materialTile.tileMaterial.mainTextureScale;
                if (_requiresCutoutMaterial)
                {
                    SwapToCutoutReadyMaterial();
                }
                else
                {
                    SwapToNormalMaterial();
                }
            }

            // The analytics event and the tiling update below run even when there is no renderer.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "Tiled Material Name", materialTile.productTitle }
            };
            AnalyticsManager.instance.recordEvent("New Tiled Surface Material", parameters);
            Utils.SetRendererMaterialTileScale(this.gameObject, tilingScale);
        }

        public string SurfaceTypeToString()
        {
            // Unlisted enum values yield an empty string. RoomTemplate.SortAllSurface uses the
            // result as the GameObject tag, and its floor lookup searches for "Floor".
            string text = "";
            switch (assignedSurface)
            {
                case surface.wall:
                    text = "Wall";
                    break;
                case surface.floor:
                    text = "Floor";
                    break;
                case surface.ceiling:
                    text = "Ceiling";
                    break;
            }
            return text;
        }
    }   
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace DORRATEC
{
    /// <summary>
    /// Predefined room layout in the RoomManager
    /// </summary>
    public class RoomTemplate : MonoBehaviour
    {
        public string roomName;
        public Sprite roomIcon;
        public List<RoomSurface> roomSurfaces = new List<RoomSurface>();
        public Vector3 reflectionProbeSize;

        /// <summary>
        /// Applies the floor to teleport so user can move on it
        /// </summary>
        /// <param name="teleportArea"></param>
        public void AddFloorColliderToTeleportArea(TeleportationArea_NoRotation teleportArea)
        {
            // Depends on the tags written in SortAllSurfaceCoroutine, so it must run after that
            // coroutine has finished, not just after SortAllSurface is called.
            teleportArea.colliders.Add(roomSurfaces.Find(x => x.gameObject.CompareTag("Floor")).GetComponent<Collider>());
        }

        /// <summary>
        /// Removes outline of the surfaces when room is finalized.
        /// </summary>
        public void HideRoomSurfacesOutlines()
        {
            foreach (RoomSurface surface in roomSurfaces)
            {
                GlowController.Instance.EnableOutline(surface.GetComponent<GlowObjectCmd>(), false);
            }
        }

        /// <summary>
        /// Shows of hide room prefab
        /// </summary>
        /// <param name="show"></param>
        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        /// <summary>
        /// Shows or hides surfaces based on where they are locate from camera's perspective.
        /// </summary>
        /// <param name="cam"></param>
        public void UpdateRoomSurfacesVisibility(Camera cam)
        {
            foreach (RoomSurface surface in roomSurfaces)
            {
                float dot = 0f; 
                // Each surface type uses its own facing axis: forward for walls, up for floors,
                // down for ceilings.
                if(surface.assignedSurface == RoomSurface.surface.wall)
                    dot = Vector3.Dot(surface.transform.forward, cam.transform.position - surface.transform.position);
                else if (surface.assignedSurface == RoomSurface.surface.floor)
                    dot = Vector3.Dot(surface.transform.up, cam.transform.position - surface.transform.position);
                else if (surface.assignedSurface == RoomSurface.surface.ceiling)
                    dot = Vector3.Dot(-surface.transform.up, cam.transform.position - surface.transform.position);
                // A surface is shown only when the camera is strictly on its facing side; a dot of
                // exactly zero hides it.
                bool show = (dot > 0f) ? true : false;

                // Show is called only when visibility changes, which avoids walking the children
                // every frame.
                if (show != surface.IsVisible())
                {
                    surface.Show(show);
                }
            }
        }

        /// <summary>
        /// Collects the room surfaces at the end of the frame and tags each by its surface type
        /// </summary>
        public void SortAllSurface()
        {
            StartCoroutine(SortAllSurfaceCoroutine());
        }

        private IEnumerator SortAllSurfaceCoroutine()
        {
            // Waits until the end of the frame so surfaces spawned earlier in this frame are
            // found.
            yield return new WaitForEndOfFrame();
            roomSurfaces.Clear();
            foreach (RoomSurface surface in GetComponentsInChildren<RoomSurface>())
            {
                roomSurfaces.Add(surface);
                // Tags become "Wall", "Floor" or "Ceiling"; these tags are what
                // AddFloorColliderToTeleportArea looks up.
                surface.gameObject.tag = surface.SurfaceTypeToString();
            }
        }
    }
}

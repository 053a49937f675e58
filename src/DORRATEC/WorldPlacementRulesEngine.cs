using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// Places a dragged drawing from raycast data and keeps it inside the room. The pos field is a
    /// scratch position shared by the helpers. PlaceDrawingInWorld seeds it with the requested
    /// position, then ApplyMountRules takes x and z from the hit point and chooses y.
    /// KeepPositionInsideWorld clamps it for a wall, floor or product hit, and the result is
    /// written to the drawing's transform at the end. When metadata is given but is not a world
    /// hit, the drawing is left where it is.
    /// </summary>
    public class WorldPlacementRulesEngine : MonoBehaviour
    {
        private Vector3 pos = Vector3.zero;
        /// <summary>
        /// Public, and left holding the bounds of the last wall dragged over.
        /// </summary>
        public Bounds worldElementBounds;

        public void PlaceDrawingInWorld(DrawingObject drawing, Vector3 newPos, RayHitMetadata rayHitMetadata = null)
        {
            pos = newPos;

            // could raycast hit something?
            if (rayHitMetadata == null || (rayHitMetadata != null && rayHitMetadata.isWorldHit))
            {
                // The drawing is moved to the requested position before any rule runs, so it stays
                // there if it has no main product and the method returns early.
                drawing.transform.position = newPos;

                if (drawing.mainProduct == null)
                {
                    Debug.LogWarning("The drawing " + drawing.gameObject.name + " with id " + drawing.drawing.id + " has no main product");
                    return;
                }

                ProductObject product = drawing.mainProduct;

                ApplyMountRules(product, rayHitMetadata);

                // Keep rotation
                if (rayHitMetadata != null && rayHitMetadata.worldTag == "Wall")
                {
                    Vector3 worldElementHitForward = rayHitMetadata.worldElementHit.transform.forward;

                    drawing.transform.forward = rayHitMetadata.worldHitInfo.normal;
                }

                KeepPositionInsideWorld(drawing, rayHitMetadata);

                drawing.transform.position = pos;
            }
        }

        /// <summary>
        /// Without metadata, x and z keep the requested values. A mount-independent product takes y
        /// from the hit point. Any other product takes the height stored on the product, converted
        /// from inches to metres, whether or not there was a hit.
        /// </summary>
        private void ApplyMountRules(ProductObject product, RayHitMetadata rayHitMetadata)
        {
            if (null != rayHitMetadata)
            {
                pos.x = rayHitMetadata.worldHitPosition.x;
                pos.z = rayHitMetadata.worldHitPosition.z;

                if (product.IsMountIndependent)
                {
                    pos.y = rayHitMetadata.worldHitPosition.y;
                }
            }

            if (!product.IsMountIndependent)
            {
                pos.y = Utils.InchToMetre(product.GetCurrentOffsetHeightValue());
            }
        }

        private void KeepPositionInsideWorld(DrawingObject obj, RayHitMetadata rayHitMetadata)
        {
            if (rayHitMetadata == null)
            {
                return;
            }

            // The clamps use one box that encloses every collider of the main product; with no
            // colliders a warning is logged and pos stays unclamped.
            Collider[] productColliders = obj.mainProduct.colliders;
            Bounds bounds = new Bounds();

            if (productColliders != null && productColliders.Length != 0)
            {
                bounds = productColliders[0].bounds;
            }
            else
            {
                Debug.LogWarning("No box colliders on main product!");
                return;
            }

            for (var i = 1; i < productColliders.Length; i++)
            {
                bounds.Encapsulate(productColliders[i].bounds);
            }

            // Tags other than Wall, Floor and Product get no clamp.
            if (rayHitMetadata.worldTag == "Wall")
            {
                KeepPositionInsideWorldOnWallDrag(bounds, rayHitMetadata);
                return;
            }

            if (rayHitMetadata.worldTag == "Floor")
            {
                KeepPositionInsideWorldOnFloorDrag(bounds, rayHitMetadata);
                return;
            }

            if (rayHitMetadata.worldTag == "Product")
            {
                KeepPositionInsideWorldOnProductDrag(bounds, rayHitMetadata);
                return;
            }
        }

        private void KeepPositionInsideWorldOnWallDrag(Bounds bounds, RayHitMetadata rayHitMetadata)
        {
            // The wall's box starts as a zero-size box at the hit element's position. It then
            // grows over the mesh renderer bounds found under that element's parent, from the
            // second renderer on.
            worldElementBounds = new Bounds(rayHitMetadata.worldElementHit.transform.position, Vector3.zero);
            MeshRenderer[] meshRenderers = rayHitMetadata.worldElementHit.transform.parent.GetComponentsInChildren<MeshRenderer>();

            for (int i = 1; i < meshRenderers.Length; i++)
            {
                worldElementBounds.Encapsulate(meshRenderers[i].bounds);
            }

            // A dot product above 0.99 means the hit normal lies within about 8.1 degrees of that
            // axis; a slanted wall matches none of them and gets no horizontal clamp.
            bool wallFacingBack = Vector3.Dot(Vector3.back, rayHitMetadata.worldHitInfo.normal) > 0.99f;
            bool wallFacingLeft = Vector3.Dot(Vector3.right, rayHitMetadata.worldHitInfo.normal) > 0.99f;
            bool wallFacingFront = Vector3.Dot(Vector3.forward, rayHitMetadata.worldHitInfo.normal) > 0.99f;
            bool wallFacingRight = Vector3.Dot(Vector3.left, rayHitMetadata.worldHitInfo.normal) > 0.99f;

            // Walls facing back or front run along x, so x is clamped to keep the drawing's
            // half-width inside the wall. Example: a wall with center x 2 and extent 1.5 spans 0.5
            // to 3.5. A drawing with extent 0.4 at x 0.6 reaches 0.2, so x becomes 0.9.
            if (wallFacingBack)
            {
                if (pos.x - bounds.extents.x < worldElementBounds.center.x - worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x - worldElementBounds.extents.x + bounds.extents.x;
                }
                else if (pos.x + bounds.extents.x > worldElementBounds.center.x + worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x + worldElementBounds.extents.x - bounds.extents.x;
                }
            }
            // WALL ROTATED LEFT
            else if (wallFacingLeft)
            {
                // Walls whose normal points along x run along z: x is pinned to the hit point and
                // z is clamped the same way against the wall's z span.
                pos.x = rayHitMetadata.worldHitPosition.x;

                if (pos.z + bounds.extents.z > worldElementBounds.center.z + worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z + worldElementBounds.extents.z - bounds.extents.z;
                }
                else if (pos.z - bounds.extents.z < worldElementBounds.center.z - worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z - worldElementBounds.extents.z + bounds.extents.z;
                }
            }
            // WALL FACING FRONT
            else if (wallFacingFront)
            {
                if (pos.x - bounds.extents.x < worldElementBounds.center.x - worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x - worldElementBounds.extents.x + bounds.extents.x;
                }
                else if (pos.x + bounds.extents.x > worldElementBounds.center.x + worldElementBounds.extents.x)
                {
                    pos.x = worldElementBounds.center.x + worldElementBounds.extents.x - bounds.extents.x;
                }
            }
            // WALL ROTATED RIGHT
            else if (wallFacingRight)
            {
                pos.x = rayHitMetadata.worldHitPosition.x;

                if (pos.z + bounds.extents.z > worldElementBounds.center.z + worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z + worldElementBounds.extents.z - bounds.extents.z;
                }
                else if (pos.z - bounds.extents.z < worldElementBounds.center.z - worldElementBounds.extents.z)
                {
                    pos.z = worldElementBounds.center.z - worldElementBounds.extents.z + bounds.extents.z;
                }
            }

            // The height clamp reads the mount flag from DrawingPlacer's selected drawing rather
            // than from a parameter. Only mount-independent products are kept within the wall's
            // vertical span.
            bool validHeight = DrawingPlacer.Instance.GetSelectedDrawing().mainProduct.IsMountIndependent;

            if (validHeight)
            {
                if (pos.y - bounds.extents.y < worldElementBounds.center.y - worldElementBounds.extents.y)
                {
                    pos.y = worldElementBounds.center.y - worldElementBounds.extents.y + bounds.extents.y;
                }
                else if (pos.y + bounds.extents.y > worldElementBounds.center.y + worldElementBounds.extents.y)
                {
                    pos.y = worldElementBounds.center.y + worldElementBounds.extents.y - bounds.extents.y;
                }
            }
        }

        private void KeepPositionInsideWorldOnFloorDrag(Bounds bounds, RayHitMetadata rayHitMetadata)
        {
            // keep product above ground
            if (DrawingPlacer.Instance.GetSelectedDrawing().mainProduct.IsMountIndependent)
            {
                // The test uses the collider box where it is now, not at pos. Example: center y
                // 0.2 with extent 0.5 puts the bottom at -0.3, so pos.y becomes 0.5, where a box
                // centered on the drawing's position rests on y 0.
                if (bounds.center.y - bounds.extents.y < 0)
                {
                    pos.y = bounds.extents.y;
                }
            }
        }

        private void KeepPositionInsideWorldOnProductDrag(Bounds bounds, RayHitMetadata rayHitMetadata)
        {
            DrawingObject draggedDrawing = DrawingPlacer.Instance.GetSelectedDrawing();
            SurfaceProductObject surface = rayHitMetadata.worldElementHit.GetComponent<SurfaceProductObject>();

            // Needs the selected drawing and a SurfaceProductObject on the hit element; otherwise
            // both null states are logged and pos keeps the hit point values.
            if (draggedDrawing == null || surface == null)
            {
                Debug.Log($"Drawing is null {draggedDrawing == null}");
                Debug.Log($"Surface is null {surface == null}");
                return;
            }

            if (!draggedDrawing.mainProduct.IsPlaceableObject)
            {
                return;
            }

            // Only placeable products are lifted onto the surface: y comes from the surface point
            // while x and z stay at the hit point.
            pos.y = surface.surfacePoint.position.y;
        }
    }
}

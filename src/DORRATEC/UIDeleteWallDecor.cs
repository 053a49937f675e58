using UnityEngine;

namespace DORRATEC
{
    /// <summary>
    /// Highlights one wall decor at a time by swapping its renderer material, and removes the
    /// selected decor on request.
    /// </summary>
    public class UIDeleteWallDecor : MonoBehaviour
    {
        public GameObject wallDecor; //the wall decor selected
        public Material selectedMaterial; //selected material around object
        private Material originalMaterial; //what was before the selected mat
        public void SetPosition(Vector3 pos, GameObject wallDecor)
        {
            // The previous decor gets its saved material back before the new one is selected, so
            // only one decor shows the highlight.
            if (this.wallDecor != null) //if theres a previous one set it to the original material
            {
                // Lights never get the highlight, so they are skipped here too and
                // originalMaterial is left unused for them.
                if (this.wallDecor?.GetComponent<WallDecorType>().type != WALL_DECOR_TYPE.Light)
                {
                    Renderer renderer = this.wallDecor.GetComponentInChildren<Renderer>(); //get renderer/material
                    renderer.material = originalMaterial; //set to original
                }
            }
            transform.position = pos;
            this.wallDecor = wallDecor;
            
            if (wallDecor != null) //make sure new one is not null
            {
                if (wallDecor?.GetComponent<WallDecorType>().type != WALL_DECOR_TYPE.Light)
                {
                    Renderer renderer = wallDecor.GetComponentInChildren<Renderer>(); //get renderer/material
                    // Renderer.material returns a per-object instance, so the value saved here is
                    // what gets restored later.
                    originalMaterial = renderer.material; //set original material
                    renderer.material = selectedMaterial; //show selection
                }
            }
        }

        /// <summary>
        /// async void so the icon refresh can wait a frame; callers cannot await it.
        /// </summary>
        public async void RemoveWallDecor()
        {
            MeshCreator.instance.RemoveWallDecor(wallDecor); //remove from list 
            Destroy(wallDecor); //remove
            UIRoomEditor.instance.HideDeleteWallDecorOption();
            // Destroy takes effect at the end of the frame, so the icons are rebuilt only after
            // the decor is gone.
            await new WaitForEndOfFrame(); //wait until things update
            UIRoomEditor.instance.UpdateRoomDecorIcons();
        }
    }
}

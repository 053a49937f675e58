/*
 * Holds the wall decor chosen as a light and, on request, opens the light editor for it and
 * records an Edit_Light analytics event.
 */
using UnityEngine;

namespace DORRATEC
{
    public class UIEditLight : MonoBehaviour
    {
        public GameObject wallDecor;
        public UILightEditor lightEditor;
        public void SetLightObject(GameObject wallDecor)
        {
            this.wallDecor = wallDecor;
        }

        public void ShowLightEditOptions()
        {
            lightEditor.gameObject.SetActive(true);
            lightEditor.SetLight(wallDecor);
            AnalyticsManager.instance.recordEvent("Edit_Light");
        }
        
    }
}

/*
 * Holds an offset height together with its button's RectTransform. Awake caches the RectTransform,
 * and RTransform fetches it on demand if it is read while still unset, for example before Awake
 * has run.
 */
using UnityEngine;

namespace DORRATEC
{
    public class OffsetHeightButton : MonoBehaviour
    {
        public OffsetHeight offsetHeight;


        public RectTransform rectTransform;

        public RectTransform RTransform
        {
            get
            {
                if(rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }
                return rectTransform;
            }
        }

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }
    }
}

// Stand-in for UnityEngine.UI: Selectable, the base of the interactive widgets: interactable (its own flag and the canvas groups above it), colours and selection through the EventSystem.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255),
            selectedColor = new Color32(245, 245, 245, 255),
            disabledColor = new Color32(200, 200, 200, 128)
        };

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public ColorBlock colors
        {
            get => m_Colors;
            set => m_Colors = value;
        }

        // Its own flag, and every enabled canvas group on its object and above it lets it be used.
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(transform, g => g.interactable);

        // Becomes the EventSystem's selected object (the one before is deselected).
        public virtual void Select()
        {
            var system = EventSystem.current;
            if (system == null || system.alreadySelecting) return;
            system.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}

// Stand-in for UnityEngine.UI: Graphic and its kinds (Image, RawImage, Text), which hold what they would draw; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] protected Color m_Color = Color.white;
        // References to other objects are left as the scene builder sets them (the scene-load rule
        // is for the project's fields), so they are not marked as serialised.
        protected Material m_Material;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        // With none set, the default UI material (a placeholder of that name).
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (s_DefaultMaterial == null)
                    s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultMaterial;
            }
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        // The RectTransform takes the sprite's size in pixels.
        public void SetNativeSize()
        {
            var rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}

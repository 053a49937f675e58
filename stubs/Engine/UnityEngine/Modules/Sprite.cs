// Stand-in for UnityEngine (sprites): a sprite holds its texture, rectangle, pivot and pixels per unit.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // A blank asset placeholder.
        internal Sprite() : this(new Texture2D(), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100f) { }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture { get; }
        public Rect rect { get; }

        /// <summary>In pixels from the rectangle's bottom left corner.</summary>
        public Vector2 pivot { get; }

        public float pixelsPerUnit { get; }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}

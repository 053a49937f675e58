// Stand-in for UnityEngine (sprites): a sprite holds its texture and rectangle.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // A blank asset placeholder.
        internal Sprite() : this(new Texture2D(), new Rect(0, 0, 2, 2)) { }

        Sprite(Texture2D texture, Rect rect)
        {
            this.texture = texture;
            this.rect = rect;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite(texture, rect);
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
    }
}

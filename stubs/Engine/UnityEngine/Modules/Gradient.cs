// Stand-in for UnityEngine (Gradient): colour keys held; a new gradient is white from start to end.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } =
        {
            new GradientColorKey(new Color(1f, 1f, 1f, 1f), 0f),
            new GradientColorKey(new Color(1f, 1f, 1f, 1f), 1f),
        };
    }
}

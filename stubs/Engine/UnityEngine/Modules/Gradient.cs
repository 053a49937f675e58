// Stand-in for UnityEngine (Gradient): colour keys held; a new gradient is white from start to end.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } =
        {
            new GradientColorKey { color = new Color(1f, 1f, 1f, 1f) },
            new GradientColorKey { color = new Color(1f, 1f, 1f, 1f) },
        };
    }
}

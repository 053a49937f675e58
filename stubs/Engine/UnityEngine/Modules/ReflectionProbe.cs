// Stand-in for UnityEngine (reflection probes): a probe holds its box; rendering it only hands out a render id; nothing is drawn.
namespace UnityEngine
{
    public class ReflectionProbe : Behaviour
    {
        static int lastRenderId;

        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);

        /// <summary>Nothing is rendered; each call gets a new id.</summary>
        public int RenderProbe()
        {
            return ++lastRenderId;
        }
    }
}

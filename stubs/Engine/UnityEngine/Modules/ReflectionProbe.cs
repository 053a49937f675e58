// Stand-in for UnityEngine (reflection probes): rendering a probe only hands out a render id; nothing is drawn.
namespace UnityEngine
{
    public class ReflectionProbe : Behaviour
    {
        static int lastRenderId;

        /// <summary>Nothing is rendered; each call gets a new id.</summary>
        public int RenderProbe()
        {
            return ++lastRenderId;
        }
    }
}

// Stand-in for UnityEngine.UI: RectOffset and TextAnchor (UnityEngine), the padding and alignment values of the layout components.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }
}

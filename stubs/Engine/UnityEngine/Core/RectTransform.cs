// Stand-in for UnityEngine (core): RectTransform holding its anchors, pivot and size; no layout is computed, the rect follows sizeDelta.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => m_LocalPosition;
            set => localPosition = value;
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_SizeDelta = new Vector2(size, m_SizeDelta.y);
            else m_SizeDelta = new Vector2(m_SizeDelta.x, size);
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            SetSizeWithCurrentAnchors(horizontal ? Axis.Horizontal : Axis.Vertical, size);
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void ForceUpdateRectTransforms() { }

        internal void CopyRectFrom(RectTransform other)
        {
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
        }
    }
}

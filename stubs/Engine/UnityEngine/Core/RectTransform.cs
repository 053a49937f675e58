// Stand-in for UnityEngine (core): RectTransform holding its anchors, pivot and size; no layout is computed, the rect follows sizeDelta.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        // The anchors' reference point is taken as the parent's origin.
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        // The lower left corner relative to the anchors; setting it keeps the upper right corner.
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

        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        internal void CopyRectFrom(RectTransform other)
        {
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
        }
    }
}

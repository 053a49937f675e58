// Stand-in for UnityEngine.UI: the layout components, which hold their settings; nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike UnityEngine.UI's, this LayoutElement holds no sizes and no ignoreLayout, so it only
    /// marks a GameObject.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildScaleHeight;

        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childScaleHeight { get => m_ChildScaleHeight; set => m_ChildScaleHeight = value; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        /// <summary>
        /// There is no constraintCount, which UnityEngine.UI's grid reads for its fixed column or
        /// row count.
        /// </summary>
        [SerializeField] protected Constraint m_Constraint;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_VerticalFit;

        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }
    }
}

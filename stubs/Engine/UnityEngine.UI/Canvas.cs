// Stand-in for UnityEngine.UI: Canvas and CanvasGroup (UnityEngine), which hold their settings and rule the widgets under them; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

        /// <summary>Whether every enabled group on the object and above it has the flag (interactable, blocksRaycasts) on.</summary>
        public static bool Allows(Transform target, System.Func<CanvasGroup, bool> flag)
        {
            for (var t = target; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !flag(group)) return false;
            return true;
        }
    }
}

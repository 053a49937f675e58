// Stand-in for UnityEngine (IMGUI text editor and clipboard): Copy puts the selected text on a clipboard kept in memory, which the host reads through GUIUtility.systemCopyBuffer.
namespace UnityEngine
{
    public class TextEditor
    {
        int selectStart, selectEnd;

        public string text { get; set; } = "";

        public void SelectAll()
        {
            selectStart = 0;
            selectEnd = text?.Length ?? 0;
        }

        public void Copy()
        {
            string t = text ?? "";
            int start = System.Math.Min(selectStart, t.Length), end = System.Math.Min(selectEnd, t.Length);
            if (end > start) GUIUtility.systemCopyBuffer = t.Substring(start, end - start);
        }
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}

// Stand-in for UnityEngine (QualitySettings): a fixed list of quality levels, the last one "Screenshot", and the current level held.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra", "Screenshot" };
        static int level = 4;

        public static string[] names => (string[])levelNames.Clone();

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            if (index >= 0 && index < levelNames.Length) level = index;
        }
    }
}

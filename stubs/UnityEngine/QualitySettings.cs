// Stand-in for UnityEngine.QualitySettings: remembers the quality level set.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static int level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }

		public static int GetQualityLevel() { return level; }
	}
}

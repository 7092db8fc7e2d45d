// Stand-in for UnityEngine.QualitySettings: a level set changes nothing here.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}
}

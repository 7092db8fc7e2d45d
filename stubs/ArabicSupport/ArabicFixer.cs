// Stands in for the ArabicSupport plugin: src only names its namespace (Segmentation.cs), which needs a type to exist.
namespace ArabicSupport
{
	public static class ArabicFixer
	{
	}
}

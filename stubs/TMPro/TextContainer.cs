// Stands in for TMPro.TextContainer: the box a text is laid out in.
namespace TMPro
{
	public class TextContainer
	{
		public float width = 20f;
	}
}

// Stands in for TMPro.TMP_TextInfo and TMP_LineInfo: the lines of a text's last layout.
namespace TMPro
{
	public class TMP_TextInfo
	{
		public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
	}

	public struct TMP_LineInfo
	{
		public float lineLength;
	}
}

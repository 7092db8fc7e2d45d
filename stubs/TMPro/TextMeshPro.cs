// Stands in for TMPro.TextMeshPro: a 3D text label that keeps its text and style and measures its lines.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		// Every character advances half an em; an em is a tenth of fontSize in world units.
		const float advancePerFontSize = 0.05f;

		// The font holds the Latin blocks and the punctuation and currency signs; others are missing.
		static bool FontHasCharacter(char c) { return (c >= ' ' && c <= '\u024F') || (c >= '\u2000' && c <= '\u20CF'); }

		static readonly Regex richTextTag = new Regex("<[^<>]*>");

		public string text { get; set; } = "";
		public Color color = Color.white;
		public Color32 faceColor = new Color32(255, 255, 255, 255);
		public float fontSize = 36f;
		public float fontSizeMax = 72f;
		public Material fontSharedMaterial;
		public TextContainer textContainer = new TextContainer();

		public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
		public int missingCharacterCount { get; private set; }

		// Lays the current text out again: rich-text tags take no room, and a line break or the
		// two characters \ and n start a new line.
		public void ForceMeshUpdate()
		{
			string visible = richTextTag.Replace(text ?? "", "").Replace("\\n", "\n");
			string[] lines = visible.Split('\n');
			List<TMP_LineInfo> infos = new List<TMP_LineInfo>(lines.Length);
			int missing = 0;
			foreach (string line in lines)
			{
				infos.Add(new TMP_LineInfo { lineLength = line.Length * fontSize * advancePerFontSize });
				foreach (char c in line)
				{
					if (!FontHasCharacter(c))
						missing++;
				}
			}
			textInfo.lineInfo = infos.ToArray();
			missingCharacterCount = missing;
		}
	}
}

// Stands in for I2.Loc.LocalizationManager: term translations read from the terms file Resources/I2Terms.txt.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	// The terms file has one term a line, "TERM=text", in English only, so every language code
	// reads the same texts; a term the file lacks translates to itself. The chosen code is kept
	// in PlayerPrefs.
	public static class LocalizationManager
	{
		const string languageKey = "I2 Language";
		static Dictionary<string, string> terms;

		public static string CurrentLanguageCode
		{
			get { return PlayerPrefs.GetString(languageKey, "en"); }
			set { PlayerPrefs.SetString(languageKey, value); }
		}

		public static string GetTermTranslation(string term)
		{
			if (terms == null)
				terms = LoadTerms();
			string text;
			return term != null && terms.TryGetValue(term, out text) ? text : term;
		}

		static Dictionary<string, string> LoadTerms()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			TextAsset file = Resources.Load<TextAsset>("I2Terms");
			if (file == null)
				return result;
			foreach (string line in file.text.Split('\n'))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					result[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
			}
			return result;
		}
	}
}

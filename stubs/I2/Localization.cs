// Stands in for I2 Localization (namespaces I2 and I2.Loc): a small working replacement that reads the
// game's terms from Localization.csv next to Game.dll (Key, then one column per language code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		/// <summary>Language code the texts are given in; English is also the fallback text.</summary>
		public static string CurrentLanguage = "en-US";

		/// <summary>True when the terms data has a column for the language (or, when ignoreRegion, for its
		/// language part: "es" or "es-MX" finds "es-ES").</summary>
		public static bool HasLanguage(string language, bool ignoreRegion)
		{
			return Column(language, ignoreRegion) >= 0;
		}

		static string[] languages;
		static Dictionary<string, string[]> terms;
		internal const string fallback = "en-US";

		internal static int Column(string language, bool ignoreRegion)
		{
			Load();
			if (string.IsNullOrEmpty(language))
				return -1;
			int i = Array.FindIndex(languages, l => string.Equals(l, language, StringComparison.OrdinalIgnoreCase));
			if (i < 0 && ignoreRegion)
				i = Array.FindIndex(languages, l => string.Equals(Part(l), Part(language), StringComparison.OrdinalIgnoreCase));
			return i;
		}

		static string Part(string code) { int d = code.IndexOf('-'); return d < 0 ? code : code.Substring(0, d); }

		internal static string Text(string term)
		{
			Load();
			string[] row;
			if (term == null || !terms.TryGetValue(term, out row))
				return term;
			int c = Column(CurrentLanguage, true);
			string text = c >= 0 && c < row.Length ? row[c] : string.Empty;
			if (string.IsNullOrEmpty(text)) {
				int e = Column(fallback, false);
				text = e >= 0 && e < row.Length ? row[e] : string.Empty;
			}
			return string.IsNullOrEmpty(text) ? term : text;
		}

		/// <summary>Reads the terms file once, on first use. A missing file leaves no terms and no languages.</summary>
		static void Load()
		{
			lock (typeof(LocalizationManager))
				if (terms == null)
					Read();
		}

		static void Read()
		{
			var table = new Dictionary<string, string[]>();
			string[] header = new string[0];
			string path = Path.Combine(AppContext.BaseDirectory, "Localization.csv");
			if (File.Exists(path)) {
				List<List<string>> rows = ParseCsv(File.ReadAllText(path));
				if (rows.Count > 0) {
					header = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
					for (int r = 1; r < rows.Count; r++)
						if (rows[r].Count > 0 && rows[r][0].Length > 0)
							table[rows[r][0]] = rows[r].GetRange(1, rows[r].Count - 1).ToArray();
				}
			}
			languages = header;
			terms = table;
		}

		/// <summary>CSV as written by spreadsheets: commas between cells, quoted cells may hold commas,
		/// line breaks and doubled quotes.</summary>
		internal static List<List<string>> ParseCsv(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false, any = false;
			for (int i = 0; i < text.Length; i++) {
				char ch = text[i];
				if (quoted) {
					if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
					else if (ch == '"') quoted = false;
					else cell.Append(ch);
				} else if (ch == '"') { quoted = true; any = true; }
				else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); any = true; }
				else if (ch == '\n' || ch == '\r') {
					if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
					row = new List<string>(); cell.Clear(); any = false;
				} else { cell.Append(ch); any = true; }
			}
			if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
			return rows;
		}
	}

	public static class ScriptLocalization
	{
		/// <summary>The term's text in LocalizationManager.CurrentLanguage (English when that cell is empty);
		/// an unknown term comes back as itself.</summary>
		public static string Get(string term)
		{
			return LocalizationManager.Text(term);
		}
	}
}

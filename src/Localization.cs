using System.Collections.Generic;
using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// Texts by key, read once from the TextAsset "Localization" in Resources
	/// (Resources/Localization.txt). Each line is key=value; the key ends at the first '=', blank
	/// lines and lines starting with '#' are skipped, and "\n" in a value is a line break. A key
	/// with no text gives the key itself.
	/// </summary>
	public class Localization {
		private Dictionary<string, string> texts;

		public Localization(string resourcePath) {
			TextAsset asset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
			texts = Parse(asset != null ? asset.text : null);
			if (asset == null) {
				Debugger.Warning("Localization {0} not found", resourcePath);
			}
		}

		public string Get(string key) {
			string text;
			if (key != null && texts.TryGetValue(key, out text)) {
				return text;
			}
			return key;
		}

		/// <summary>
		/// Reads key=value lines.
		/// </summary>
		internal static Dictionary<string, string> Parse(string content) {
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(content)) {
				return values;
			}

			foreach (string rawLine in content.Split('\n')) {
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#') {
					continue;
				}

				int index = line.IndexOf('=');
				if (index <= 0) {
					continue;
				}

				values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Replace("\\n", "\n");
			}
			return values;
		}
	}
}

// Stand-in for I2 Localization (I2.Loc): the terms file Localization.csv (Key,English,Spanish...), the current language and Localize labels.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc {

	public static class LocalizationManager {
		private const string languagePref = "I2 Language";
		private static List<LanguageSource> sources;
		private static string currentLanguage;

		// The global source, read on first use from the terms file next to the running assembly.
		public static List<LanguageSource> Sources {
			get {
				if (sources == null) {
					sources = new List<LanguageSource>();
					sources.Add(LanguageSource.Load(Path.Combine(AppContext.BaseDirectory, "Localization.csv")));
				}
				return sources;
			}
		}

		// The saved choice (as I2 keeps it in PlayerPrefs), else the file's first language.
		public static string CurrentLanguage {
			get {
				if (currentLanguage == null) {
					List<string> languages = GetAllLanguages();
					string saved = PlayerPrefs.GetString(languagePref, "");
					currentLanguage = languages.Contains(saved) ? saved : languages[0];
				}
				return currentLanguage;
			}
			set {
				if (!GetAllLanguages().Contains(value)) {
					return;
				}
				currentLanguage = value;
				PlayerPrefs.SetString(languagePref, value);
				foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>()) {
					if (localize.enabled) {
						localize.OnLocalize();
					}
				}
			}
		}

		public static List<string> GetAllLanguages () {
			return new List<string>(Sources[0].languages);
		}

		// A new scene starts again from the saved language.
		internal static void ResetScene () {
			currentLanguage = null;
		}
	}

	public class LanguageSource {
		internal readonly List<string> languages = new List<string>();
		private readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

		// One term a row, a column a language; no commas inside texts. A missing file gives no terms.
		internal static LanguageSource Load (string path) {
			LanguageSource source = new LanguageSource();
			string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
			if (lines.Length == 0) {
				source.languages.Add("English");
				return source;
			}
			string[] header = lines[0].TrimEnd('\r').Split(',');
			for (int i = 1; i < header.Length; i++) {
				source.languages.Add(header[i].Trim());
			}
			for (int i = 1; i < lines.Length; i++) {
				string line = lines[i].TrimEnd('\r');
				if (line.Trim().Length == 0) {
					continue;
				}
				string[] cells = line.Split(',');
				string[] texts = new string[source.languages.Count];
				for (int j = 0; j < texts.Length; j++) {
					texts[j] = j + 1 < cells.Length ? cells[j + 1] : "";
				}
				source.terms[cells[0].Trim()] = texts;
			}
			return source;
		}

		// The text in the current language (the first language when that cell is empty); an unknown term gives the term itself.
		public string GetTermTranslation (string term) {
			string[] texts;
			if (term == null || !terms.TryGetValue(term, out texts)) {
				return term;
			}
			int index = languages.IndexOf(LocalizationManager.CurrentLanguage);
			if (index >= 0 && texts[index].Length > 0) {
				return texts[index];
			}
			return texts[0].Length > 0 ? texts[0] : term;
		}
	}

	// Sets the UILabel on the same GameObject to its term's text.
	public class Localize : MonoBehaviour {
		public string Term;

		void OnEnable () {
			OnLocalize();
		}

		public void SetTerm (string term) {
			Term = term;
			OnLocalize();
		}

		internal void OnLocalize () {
			if (string.IsNullOrEmpty(Term)) {
				return;
			}
			UILabel label = GetComponent<UILabel>();
			if (label != null) {
				label.text = LocalizationManager.Sources[0].GetTermTranslation(Term);
			}
		}
	}
}

// Stand-in for the native dictionary engine behind DALNETRA: the data manager's state (modules,
// stemmers, licence records), the searches and the XHTML renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal class ULDataManagerState
{
	public List<ULModuleData> Modules = new List<ULModuleData>();
	public Dictionary<ULLanguage, ULStemmerData> Stemmers = new Dictionary<ULLanguage, ULStemmerData>();
	public List<uint> AllowedProducts = new List<uint>();
	public List<ULLanguage[]> AllowedPairs = new List<ULLanguage[]>();
	public string[] RendererStrings = new string[8];
	public uint TrialPeriod;
	/// <summary>First use of each product, keyed "first|second|product" in the module's own order.</summary>
	public Dictionary<string, DateTime> FirstUse = new Dictionary<string, DateTime>();
	/// <summary>Key storage strings this engine does not read, kept as given.</summary>
	public List<string> OtherKeyStrings = new List<string>();

	public void Clear()
	{
		Modules.Clear();
		Stemmers.Clear();
		AllowedProducts.Clear();
		AllowedPairs.Clear();
		RendererStrings = new string[8];
		TrialPeriod = 0;
		FirstUse.Clear();
		OtherKeyStrings.Clear();
	}

	public IEnumerable<ULModuleData> Dictionaries
	{
		get { return Modules.Where(m => !m.Additions); }
	}

	public int AddModule(string path)
	{
		ULModuleData m;
		try
		{
			m = ULLoader.LoadModule(path);
		}
		catch (Exception)
		{
			return 5;
		}
		if (AllowedProducts.Count > 0 && !AllowedProducts.Contains(m.Product))
		{
			return 1;
		}
		if (AllowedPairs.Count > 0 && !AllowedPairs.Any(p => m.Serves(p[0], p[1])))
		{
			return 2;
		}
		Modules.Add(m);
		return 0;
	}

	public int AddStemmer(string path)
	{
		try
		{
			ULStemmerData s = ULLoader.LoadStemmer(path);
			Stemmers[s.Language] = s;
			return 0;
		}
		catch (Exception)
		{
			return 5;
		}
	}

	// ---- licence: no key is accepted; the trial runs from the first use ----

	private string TrialKey(ULLanguage lang1, ULLanguage lang2, uint product)
	{
		ULModuleData m = Dictionaries.FirstOrDefault(x => x.Product == product && x.Serves(lang1, lang2));
		return m == null ? (int)lang1 + "|" + (int)lang2 + "|" + product : (int)m.First + "|" + (int)m.Second + "|" + product;
	}

	public void UseProduct(ULLanguage lang1, ULLanguage lang2, uint product, uint y, uint m, uint d)
	{
		string key = TrialKey(lang1, lang2, product);
		if (!FirstUse.ContainsKey(key) && y > 0 && y < 10000 && m >= 1 && m <= 12 && d >= 1 && d <= DateTime.DaysInMonth((int)y, (int)m))
		{
			FirstUse[key] = new DateTime((int)y, (int)m, (int)d);
		}
	}

	public uint DaysUsed(ULLanguage lang1, ULLanguage lang2, uint product)
	{
		DateTime first;
		if (!FirstUse.TryGetValue(TrialKey(lang1, lang2, product), out first))
		{
			return 0;
		}
		return (uint)Math.Max(0, (DateTime.Today - first).Days);
	}

	public bool IsExpired(ULLanguage lang1, ULLanguage lang2, uint product)
	{
		return FirstUse.ContainsKey(TrialKey(lang1, lang2, product)) && DaysUsed(lang1, lang2, product) >= TrialPeriod;
	}

	public uint DaysLeft(ULLanguage lang1, ULLanguage lang2, uint product)
	{
		uint used = DaysUsed(lang1, lang2, product);
		return used < TrialPeriod ? TrialPeriod - used : 0;
	}

	public string[] KeyStorageStrings()
	{
		List<string> result = new List<string>(OtherKeyStrings);
		foreach (KeyValuePair<string, DateTime> use in FirstUse)
		{
			result.Add("trial|" + use.Key + "|" + use.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		}
		return result.ToArray();
	}

	public void AddKeyStorageString(string s)
	{
		string[] f = s.Split('|');
		DateTime first;
		DateTime known;
		if (f.Length == 5 && f[0] == "trial" && DateTime.TryParseExact(f[4], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out first))
		{
			// The earliest first use counts, so a later record never restarts a trial.
			string key = f[1] + "|" + f[2] + "|" + f[3];
			if (!FirstUse.TryGetValue(key, out known) || first < known)
			{
				FirstUse[key] = first;
			}
		}
		else if (!OtherKeyStrings.Contains(s))
		{
			OtherKeyStrings.Add(s);
		}
	}

	// ---- terms ----

	/// <summary>The terms of one search language in a pair, in dictionary order (the iterator's positions).</summary>
	public List<ULTermData> Terms(ULLanguage searchLang, ULLanguage transLang, uint product)
	{
		List<ULTermData> terms = Modules.Where(m => m.Product == product && m.Serves(searchLang, transLang))
			.SelectMany(m => m.Terms).Where(t => t.Language == searchLang && t.TranslationLanguage == transLang).ToList();
		return terms.OrderBy(t => t.Headword, StringComparer.InvariantCultureIgnoreCase).ThenBy(t => t.Rank).ToList();
	}

	public IEnumerable<string> Stems(ULLanguage lang, string word)
	{
		ULStemmerData s;
		if (!Stemmers.TryGetValue(lang, out s))
		{
			yield break;
		}
		string lemma;
		if (s.Forms.TryGetValue(word, out lemma))
		{
			yield return lemma;
		}
		foreach (ULVerbData v in s.Verbs)
		{
			if (v.Tenses.Any(t => t.Value.Any(f => string.Equals(f, word, StringComparison.OrdinalIgnoreCase))))
			{
				yield return v.Infinitive;
			}
		}
		foreach (KeyValuePair<string, string> rule in s.Suffixes)
		{
			if (word.Length > rule.Key.Length && word.EndsWith(rule.Key, StringComparison.OrdinalIgnoreCase))
			{
				yield return word.Substring(0, word.Length - rule.Key.Length) + rule.Value;
			}
		}
	}

	public bool AddTerm(string headword, string pos, uint rank, string def, string defPos, uint defRank, ULLanguage lang1, ULLanguage lang2, uint product, string directory)
	{
		ULModuleData m = Modules.FirstOrDefault(x => x.Additions && x.First == lang1 && x.Second == lang2 && x.Product == product);
		if (m == null)
		{
			string path = Path.Combine(directory, ULLoader.Name(lang1) + "-" + ULLoader.Name(lang2) + "-additions.uld");
			m = new ULModuleData { Path = path, First = lang1, Second = lang2, Product = product, Additions = true };
			Modules.Add(m);
		}
		ULTermData t = m.Terms.FirstOrDefault(x => x.Language == lang1 && x.Headword == headword && x.PartOfSpeech == pos);
		if (t == null)
		{
			t = new ULTermData { Module = m, Language = lang1, TranslationLanguage = lang2, Headword = headword, PartOfSpeech = pos, Rank = rank };
			m.Terms.Add(t);
		}
		t.Definitions.Add(new ULDefData { Text = def, PartOfSpeech = defPos, Rank = defRank });
		try
		{
			Directory.CreateDirectory(directory);
			m.Save();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public ULVerbData Verb(ULLanguage lang, string infinitive)
	{
		ULStemmerData s;
		return Stemmers.TryGetValue(lang, out s) ? s.Verbs.FirstOrDefault(v => string.Equals(v.Infinitive, infinitive, StringComparison.OrdinalIgnoreCase)) : null;
	}

	/// <summary>
	/// Verbs whose infinitive is the text, then (unless infinitivesOnly) verbs with a form equal to
	/// it, then (with prefixes) infinitives starting with it; groups separated by "" when asked.
	/// </summary>
	public List<string> MatchingVerbs(ULLanguage lang, string text, bool infinitivesOnly, int max, bool prefixes, bool separateGroups)
	{
		List<string> result = new List<string>();
		ULStemmerData s;
		if (!Stemmers.TryGetValue(lang, out s) || string.IsNullOrEmpty(text))
		{
			return result;
		}
		List<ULVerbData>[] groups = new List<ULVerbData>[3];
		groups[0] = s.Verbs.Where(v => string.Equals(v.Infinitive, text, StringComparison.OrdinalIgnoreCase)).ToList();
		groups[1] = infinitivesOnly ? new List<ULVerbData>() : s.Verbs.Where(v => v.Tenses.Any(t => t.Value.Any(f => string.Equals(f, text, StringComparison.OrdinalIgnoreCase)))).ToList();
		groups[2] = prefixes ? s.Verbs.Where(v => v.Infinitive.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList() : new List<ULVerbData>();
		int count = 0;
		foreach (List<ULVerbData> g in groups)
		{
			bool first = true;
			foreach (ULVerbData v in g)
			{
				if (count >= max || result.Contains(v.Infinitive))
				{
					continue;
				}
				if (first && separateGroups && result.Count > 0)
				{
					result.Add("");
				}
				first = false;
				result.Add(v.Infinitive);
				count++;
			}
		}
		return result;
	}
}

/// <summary>One term found by a search, with its position in dictionary order.</summary>
internal class ULHit
{
	public ULTermData Term;
	public uint Position;
	/// <summary>0 matching headword, 1 reached by a stem, 2 regex match.</summary>
	public int Kind;
}

internal class ULIteratorState
{
	public List<ULHit> Hits = new List<ULHit>();
	public int Index;
	public uint MaxPosition;

	public ULIteratorState Copy()
	{
		return new ULIteratorState { Hits = new List<ULHit>(Hits), Index = Index, MaxPosition = MaxPosition };
	}

	public ULHit Current
	{
		get { return Index >= 0 && Index < Hits.Count ? Hits[Index] : null; }
	}
}

internal class ULTranslatorState
{
	public ULDataManagerState DataManager;

	public static string StripAccents(string s)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in s.Normalize(NormalizationForm.FormD))
		{
			if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
			{
				sb.Append(c);
			}
		}
		return sb.ToString().Normalize(NormalizationForm.FormC);
	}

	/// <summary>
	/// Stemmed search: headwords equal to the text or starting with it (equal ones first), then the
	/// headwords its stems reach. Regex search: every term whose headword (and, if asked, definitions)
	/// matches (.NET regular expressions, with or without the POSIX flag). Returns the number of
	/// terms found.
	/// </summary>
	public int Search(string text, ULLanguage lang1, ULLanguage lang2, uint product, int searchType, bool caseSensitive, bool wholeWords, bool ignoreAccents, bool inDefinitions, ULIteratorState it)
	{
		List<ULTermData> terms = DataManager.Terms(lang1, lang2, product);
		it.Hits.Clear();
		it.Index = 0;
		it.MaxPosition = terms.Count == 0 ? 0 : (uint)(terms.Count - 1);
		text = (text ?? "").Trim();
		if (text.Length == 0)
		{
			return 0;
		}
		if (searchType == 3)
		{
			string pattern = ignoreAccents ? StripAccents(text) : text;
			if (wholeWords)
			{
				pattern = @"(?<![\p{L}\p{M}\p{N}])(?:" + pattern + @")(?![\p{L}\p{M}\p{N}])";
			}
			Regex rx;
			try
			{
				rx = new Regex(pattern, caseSensitive ? RegexOptions.CultureInvariant : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
			}
			catch (ArgumentException)
			{
				return 0;
			}
			for (int i = 0; i < terms.Count; i++)
			{
				List<string> subjects = new List<string> { terms[i].Headword };
				if (inDefinitions)
				{
					subjects.AddRange(terms[i].Definitions.Select(d => d.Text));
				}
				if (subjects.Any(s => rx.IsMatch(ignoreAccents ? StripAccents(s) : s)))
				{
					it.Hits.Add(new ULHit { Term = terms[i], Position = (uint)i, Kind = 2 });
				}
			}
			return it.Hits.Count;
		}
		for (int pass = 0; pass < 2; pass++)
		{
			for (int i = 0; i < terms.Count; i++)
			{
				bool exact = string.Equals(terms[i].Headword, text, StringComparison.OrdinalIgnoreCase);
				if (pass == 0 ? exact : !exact && terms[i].Headword.StartsWith(text, StringComparison.OrdinalIgnoreCase))
				{
					it.Hits.Add(new ULHit { Term = terms[i], Position = (uint)i, Kind = 0 });
				}
			}
		}
		foreach (string stem in DataManager.Stems(lang1, text).Distinct(StringComparer.OrdinalIgnoreCase))
		{
			for (int i = 0; i < terms.Count; i++)
			{
				if (string.Equals(terms[i].Headword, stem, StringComparison.OrdinalIgnoreCase) && !it.Hits.Any(h => h.Term == terms[i]))
				{
					it.Hits.Add(new ULHit { Term = terms[i], Position = (uint)i, Kind = 1 });
				}
			}
		}
		return it.Hits.Count;
	}

	private static string Encode(string text)
	{
		return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
	}

	/// <summary>The text escaped, each word in a span of the class when marks are on.</summary>
	private static string Marked(string text, string cssClass, bool marks)
	{
		if (!marks)
		{
			return Encode(text);
		}
		StringBuilder sb = new StringBuilder();
		int last = 0;
		foreach (Match m in Regex.Matches(text, @"[\p{L}\p{M}\p{N}'\-]+"))
		{
			sb.Append(Encode(text.Substring(last, m.Index - last)) + "<span class=\"" + cssClass + "\">" + m.Value + "</span>");
			last = m.Index + m.Length;
		}
		return sb.Append(Encode(text.Substring(last))).ToString();
	}

	/// <summary>One term as XHTML; definitions of user additions carry their term and 1-based definition ids.</summary>
	public string RenderTerm(ULHit hit, bool marks, bool termIds)
	{
		ULTermData t = hit.Term;
		StringBuilder sb = new StringBuilder();
		sb.Append("<div class=\"term\"><span class=\"hw\">" + Marked(t.Headword, "w", marks) + "</span>");
		if (t.PartOfSpeech.Length > 0)
		{
			sb.Append(" <span class=\"pos\">" + Encode(t.PartOfSpeech) + "</span>");
		}
		sb.Append("<ol>");
		for (int i = 0; i < t.Definitions.Count; i++)
		{
			ULDefData d = t.Definitions[i];
			sb.Append("<li>" + Marked(d.Text, "dW", marks));
			if (d.PartOfSpeech.Length > 0)
			{
				sb.Append(" <span class=\"pos\">" + Encode(d.PartOfSpeech) + "</span>");
			}
			if (termIds && t.Module.Additions)
			{
				string ids = " termid=\"" + hit.Position + "\" defid=\"" + (i + 1) + "\"";
				sb.Append("<span class=\"uaEdit\"" + ids + "></span><span class=\"uaDelete\"" + ids + "></span>");
			}
			sb.Append("</li>");
		}
		sb.Append("</ol>");
		foreach (KeyValuePair<int, string> section in t.Sections)
		{
			sb.Append("<div class=\"sec\"><span class=\"lbl\">" + Encode(DataManager.RendererStrings[section.Key] ?? "") + "</span> " + Marked(section.Value, "w", marks) + "</div>");
		}
		sb.Append("</div>");
		return sb.ToString();
	}

	/// <summary>The terms from the iterator's position on: at most maxMatching found by headword and maxStemmed found by stem.</summary>
	public string Render(ULIteratorState it, uint maxMatching, uint maxStemmed, bool marks, bool termIds)
	{
		StringBuilder sb = new StringBuilder();
		uint matching = 0, stemmed = 0;
		for (int i = it.Index; i < it.Hits.Count; i++)
		{
			ULHit h = it.Hits[i];
			if (h.Kind == 1 ? stemmed++ < maxStemmed : matching++ < maxMatching)
			{
				sb.Append(RenderTerm(h, marks, termIds));
			}
		}
		if (sb.Length == 0 && !string.IsNullOrEmpty(DataManager.RendererStrings[0]))
		{
			sb.Append("<div class=\"empty\">" + Encode(DataManager.RendererStrings[0]) + "</div>");
		}
		return sb.ToString();
	}

	/// <summary>The see-also headwords of the terms from the iterator's position on.</summary>
	public string RenderSeeAlso(ULIteratorState it, bool marks)
	{
		List<string> words = new List<string>();
		for (int i = it.Index; i < it.Hits.Count; i++)
		{
			words.AddRange(it.Hits[i].Term.SeeAlso.Where(w => !words.Contains(w)));
		}
		if (words.Count == 0)
		{
			return "";
		}
		return "<ul class=\"seeAlso\">" + string.Concat(words.Select(w => "<li>" + Marked(w, "w", marks) + "</li>")) + "</ul>";
	}
}

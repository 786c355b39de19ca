// Stand-in for the native dictionary engine behind DALNETRA: the loader of its data files.
//
// Both file kinds are UTF-8 text, one record a line. A line starting with '#' and a blank line are
// skipped. Fields are separated by '|' and trimmed. Languages are written by name (English, French,
// ...: the ULLanguage names without "kUL").
//
// Dictionary module (*.uld):
//   module | English | French | 0     first record: the module's two languages and its product number
//   additions                         the module holds user additions (its definitions can be changed)
//   version | 1                       optional version number
//   pos | English | noun | 3          a part of speech of a language (name, rank) offered for additions
//   term | English | cat | noun       a term: its language (one of the two), headword, part of speech;
//                                     the records below belong to the last term
//   def | chat | nm                   a definition (translation) and its part of speech
//   see | kitten                      a see-also headword
//   syn | puss                        a section: phrase, syn, hom, usage, etym, alt or ant, shown under
//                                     the matching renderer string
// A term of the first language translates into the second and the other way round, so a module of
// two languages serves both directions.
//
// Stemmer (*.ulc), for one language:
//   stemmer | French                  first record: the language
//   tense | 1 | Present               a tense: number and name; "| compound" marks a compound tense
//   person | 1 | je                   a person: number and the text shown before a form
//   verb | parler | 1 | parle | ...   a verb's forms in one tense, for persons 1, 2, ... in order;
//                                     a single form is a form without person (participles)
//   form | chevaux | cheval           an irregular form and its lemma
//   suffix | aux | al                 a stemming rule: a word ending in "aux" may stem to "...al"
// Every verb form stems to its infinitive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal class ULDefData
{
	public string Text;
	public string PartOfSpeech;
	public uint Rank;
}

internal class ULTermData
{
	public ULLanguage Language;
	public ULLanguage TranslationLanguage;
	public string Headword;
	public string PartOfSpeech;
	public uint Rank;
	public ULModuleData Module;
	public List<ULDefData> Definitions = new List<ULDefData>();
	public List<string> SeeAlso = new List<string>();
	/// <summary>Sections as (renderer string index, text).</summary>
	public List<KeyValuePair<int, string>> Sections = new List<KeyValuePair<int, string>>();
}

internal class ULModuleData
{
	public static readonly string[] SectionNames = { "", "phrase", "syn", "hom", "usage", "etym", "alt", "ant" };

	public string Path;
	public ULLanguage First;
	public ULLanguage Second;
	public uint Product;
	public uint Version = 1;
	public bool Additions;
	public List<string[]> PartsOfSpeech = new List<string[]>();
	public List<ULTermData> Terms = new List<ULTermData>();

	public bool Serves(ULLanguage lang1, ULLanguage lang2)
	{
		return (First == lang1 && Second == lang2) || (First == lang2 && Second == lang1);
	}

	public uint RankOf(ULLanguage lang, string pos)
	{
		foreach (string[] p in PartsOfSpeech)
		{
			if (p[0] == lang.ToString() && p[1] == pos)
			{
				return uint.Parse(p[2]);
			}
		}
		return 1;
	}

	public void Save()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("module | " + ULLoader.Name(First) + " | " + ULLoader.Name(Second) + " | " + Product + "\n");
		if (Additions)
		{
			sb.Append("additions\n");
		}
		foreach (ULTermData t in Terms)
		{
			sb.Append("term | " + ULLoader.Name(t.Language) + " | " + t.Headword + " | " + t.PartOfSpeech + " | " + t.Rank + "\n");
			foreach (ULDefData d in t.Definitions)
			{
				// One record a line: a line break typed in a definition is written as a space.
				sb.Append("def | " + d.Text.Replace("\r\n", " ").Replace('\n', ' ') + " | " + d.PartOfSpeech + " | " + d.Rank + "\n");
			}
		}
		File.WriteAllText(Path, sb.ToString(), Encoding.UTF8);
	}
}

internal class ULVerbData
{
	public string Infinitive;
	public List<KeyValuePair<int, string[]>> Tenses = new List<KeyValuePair<int, string[]>>();

	public string[] FormsOf(int tense)
	{
		foreach (KeyValuePair<int, string[]> t in Tenses)
		{
			if (t.Key == tense)
			{
				return t.Value;
			}
		}
		return null;
	}
}

internal class ULStemmerData
{
	public ULLanguage Language;
	public List<KeyValuePair<int, string>> Tenses = new List<KeyValuePair<int, string>>();
	public List<int> CompoundTenses = new List<int>();
	public Dictionary<int, string> Persons = new Dictionary<int, string>();
	public List<ULVerbData> Verbs = new List<ULVerbData>();
	public Dictionary<string, string> Forms = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	public List<KeyValuePair<string, string>> Suffixes = new List<KeyValuePair<string, string>>();
}

internal static class ULLoader
{
	public static string Name(ULLanguage lang)
	{
		return lang.ToString().Substring(3);
	}

	public static ULLanguage Language(string name)
	{
		return (ULLanguage)Enum.Parse(typeof(ULLanguage), "kUL" + name);
	}

	private static IEnumerable<string[]> Records(string path)
	{
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			string l = line.Trim();
			if (l.Length == 0 || l[0] == '#')
			{
				continue;
			}
			string[] f = l.Split('|');
			for (int i = 0; i < f.Length; i++)
			{
				f[i] = f[i].Trim();
			}
			yield return f;
		}
	}

	/// <summary>Reads a module; throws FormatException when the file is not one.</summary>
	public static ULModuleData LoadModule(string path)
	{
		ULModuleData m = null;
		ULTermData term = null;
		foreach (string[] f in Records(path))
		{
			if (m == null)
			{
				if (f[0] != "module" || f.Length < 4)
				{
					throw new FormatException(path);
				}
				m = new ULModuleData { Path = path, First = Language(f[1]), Second = Language(f[2]), Product = uint.Parse(f[3]) };
				continue;
			}
			switch (f[0])
			{
				case "additions":
					m.Additions = true;
					break;
				case "version":
					m.Version = uint.Parse(f[1]);
					break;
				case "pos":
					m.PartsOfSpeech.Add(new string[] { Language(f[1]).ToString(), f[2], f[3] });
					break;
				case "term":
					term = new ULTermData { Module = m, Language = Language(f[1]), Headword = f[2], PartOfSpeech = f.Length > 3 ? f[3] : "" };
					term.TranslationLanguage = term.Language == m.First ? m.Second : m.First;
					term.Rank = f.Length > 4 ? uint.Parse(f[4]) : m.RankOf(term.Language, term.PartOfSpeech);
					m.Terms.Add(term);
					break;
				case "def":
					string pos = f.Length > 2 ? f[2] : "";
					term.Definitions.Add(new ULDefData { Text = f[1], PartOfSpeech = pos, Rank = f.Length > 3 ? uint.Parse(f[3]) : m.RankOf(term.TranslationLanguage, pos) });
					break;
				case "see":
					for (int i = 1; i < f.Length; i++)
					{
						term.SeeAlso.Add(f[i]);
					}
					break;
				default:
					int section = Array.IndexOf(ULModuleData.SectionNames, f[0]);
					if (section <= 0 || term == null)
					{
						throw new FormatException(path + ": " + f[0]);
					}
					term.Sections.Add(new KeyValuePair<int, string>(section, f[1]));
					break;
			}
		}
		if (m == null)
		{
			throw new FormatException(path);
		}
		return m;
	}

	/// <summary>Reads a stemmer; throws FormatException when the file is not one.</summary>
	public static ULStemmerData LoadStemmer(string path)
	{
		ULStemmerData s = null;
		foreach (string[] f in Records(path))
		{
			if (s == null)
			{
				if (f[0] != "stemmer")
				{
					throw new FormatException(path);
				}
				s = new ULStemmerData { Language = Language(f[1]) };
				continue;
			}
			switch (f[0])
			{
				case "tense":
					s.Tenses.Add(new KeyValuePair<int, string>(int.Parse(f[1]), f[2]));
					if (f.Length > 3 && f[3] == "compound")
					{
						s.CompoundTenses.Add(int.Parse(f[1]));
					}
					break;
				case "person":
					s.Persons[int.Parse(f[1])] = f[2];
					break;
				case "verb":
					ULVerbData v = s.Verbs.Find(x => x.Infinitive == f[1]);
					if (v == null)
					{
						v = new ULVerbData { Infinitive = f[1] };
						s.Verbs.Add(v);
					}
					string[] forms = new string[f.Length - 3];
					Array.Copy(f, 3, forms, 0, forms.Length);
					v.Tenses.Add(new KeyValuePair<int, string[]>(int.Parse(f[2]), forms));
					break;
				case "form":
					s.Forms[f[1]] = f[2];
					break;
				case "suffix":
					s.Suffixes.Add(new KeyValuePair<string, string>(f[1], f.Length > 2 ? f[2] : ""));
					break;
				default:
					throw new FormatException(path + ": " + f[0]);
			}
		}
		if (s == null)
		{
			throw new FormatException(path);
		}
		return s;
	}
}

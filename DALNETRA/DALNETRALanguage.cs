namespace DALNETRA
{
	public enum DALNETRALanguage
	{
		kULNeutralLanguage = 0,
		kULEnglish = 1,
		kULFrench = 2,
		kULSpanish = 3,
		kULGerman = 4,
		kULItalian = 5,
		kULPortuguese = 6,
		kULNorwegian = 7,
		kULLatin = 8,
		kULEsperanto = 9,
		kULRussian = 10,
		kULDutch = 11,
		kULPolish = 12,
		kULChinese = 13,
		kULKlingon = 14,
		kULTurkish = 15,
		kULHaitian = 16,
		/// <summary>
		/// End marker one past kULHaitian; kULSynonyms at 255 sits outside that range.
		/// </summary>
		kULEndLanguages = 17,
		kULJapanese = 18,
		kULKorean = 19,
		kULArabic = 20,
		kULAmericanEnglish = 21,
		kULBritishEnglish = 22,
		/// <summary>
		/// Any language; used by products that are not tied to a language pair.
		/// </summary>
		kULUniversal = 23,
		/// <summary>
		/// Marks the language pair of an unlock code; no module has this language.
		/// </summary>
		kULUnlockCodeLanguage = 254,
		kULSynonyms = 255
	}
}

/*
 * Extension methods on the engine's language enum. One maps each language to a localized display
 * name from the app's resources, and one maps it to a culture name string. A third asks the data
 * manager whether a language is available and whether its use has expired. Both mapping methods
 * switch with a throwing default, so a language missing from a switch fails at run time instead of
 * returning null.
 */
namespace raltetia
{
	public static class DALNETRALanguageExtensions
	{
		/// <summary>
		/// Reads the name from the generated resource class, so the text comes from the resources
		/// for the current UI culture; any unlisted language throws, and the language's name is in
		/// the message.
		/// </summary>
		public static string GetDisplayableName(this DALNETRA.DALNETRALanguage language)
		{
			switch (language)
			{
				case DALNETRA.DALNETRALanguage.kULGerman:
					return Properties.Resources.LanguageDisplayName_German;
				case DALNETRA.DALNETRALanguage.kULEnglish:
					return Properties.Resources.LanguageDisplayName_English;
				case DALNETRA.DALNETRALanguage.kULSpanish:
					return Properties.Resources.LanguageDisplayName_Spanish;
				case DALNETRA.DALNETRALanguage.kULFrench:
					return Properties.Resources.LanguageDisplayName_French;
				case DALNETRA.DALNETRALanguage.kULPortuguese:
					return Properties.Resources.LanguageDisplayName_Portuguese;
				case DALNETRA.DALNETRALanguage.kULItalian:
					return Properties.Resources.LanguageDisplayName_Italian;
				case DALNETRA.DALNETRALanguage.kULNorwegian:
					return Properties.Resources.LanguageDisplayName_Norwegian;
				case DALNETRA.DALNETRALanguage.kULLatin:
					return Properties.Resources.LanguageDisplayName_Latin;
				case DALNETRA.DALNETRALanguage.kULHaitian:
					return Properties.Resources.LanguageDisplayName_Haitian;
				case DALNETRA.DALNETRALanguage.kULDutch:
					return Properties.Resources.LanguageDisplayName_Dutch;
				case DALNETRA.DALNETRALanguage.kULPolish:
					return Properties.Resources.LanguageDisplayName_Polish;
				case DALNETRA.DALNETRALanguage.kULRussian:
					return Properties.Resources.LanguageDisplayName_Russian;
				case DALNETRA.DALNETRALanguage.kULEsperanto:
					return Properties.Resources.LanguageDisplayName_Esperanto;
				case DALNETRA.DALNETRALanguage.kULChinese:
					return Properties.Resources.LanguageDisplayName_Chinese;
				case DALNETRA.DALNETRALanguage.kULKlingon:
					return Properties.Resources.LanguageDisplayName_Klingon;
				case DALNETRA.DALNETRALanguage.kULAmericanEnglish:
					return Properties.Resources.LanguageDisplayName_AmericanEnglish;
				case DALNETRA.DALNETRALanguage.kULBritishEnglish:
					return Properties.Resources.LanguageDisplayName_BritishEnglish;
				case DALNETRA.DALNETRALanguage.kULJapanese:
					return Properties.Resources.LanguageDisplayName_Japanese;
				case DALNETRA.DALNETRALanguage.kULKorean:
					return Properties.Resources.LanguageDisplayName_Korean;
				case DALNETRA.DALNETRALanguage.kULArabic:
					return Properties.Resources.LanguageDisplayName_Arabic;
				default:
					throw new System.Exception(language.ToString() + " doesn't have a DisplayableName.");
			}
		}

		/// <summary>
		/// Gives a neutral two- or three-letter name for most languages and a region-specific one
		/// only for the two English variants: kULAmericanEnglish gives "en-US", while kULEnglish
		/// gives "en". Unlisted values throw.
		/// </summary>
		public static string AsCultureInfoName(this DALNETRA.DALNETRALanguage language)
		{
			switch (language)
			{
				case DALNETRA.DALNETRALanguage.kULGerman:
					return "de";
				case DALNETRA.DALNETRALanguage.kULEnglish:
					return "en";
				case DALNETRA.DALNETRALanguage.kULSpanish:
					return "es";
				case DALNETRA.DALNETRALanguage.kULFrench:
					return "fr";
				case DALNETRA.DALNETRALanguage.kULPortuguese:
					return "pt";
				case DALNETRA.DALNETRALanguage.kULItalian:
					return "it";
				case DALNETRA.DALNETRALanguage.kULNorwegian:
					return "no";
				case DALNETRA.DALNETRALanguage.kULLatin:
					return "la";
				case DALNETRA.DALNETRALanguage.kULDutch:
					return "nl";
				case DALNETRA.DALNETRALanguage.kULPolish:
					return "pl";
				case DALNETRA.DALNETRALanguage.kULRussian:
					return "ru";
				case DALNETRA.DALNETRALanguage.kULEsperanto:
					return "eo";
				case DALNETRA.DALNETRALanguage.kULChinese:
					return "zh";
				case DALNETRA.DALNETRALanguage.kULKlingon:
					return "tlh";
				case DALNETRA.DALNETRALanguage.kULHaitian:
					return "ht";
				case DALNETRA.DALNETRALanguage.kULAmericanEnglish:
					return "en-US";
				case DALNETRA.DALNETRALanguage.kULBritishEnglish:
					return "en-GB";
				case DALNETRA.DALNETRALanguage.kULJapanese:
					return "ja";
				case DALNETRA.DALNETRALanguage.kULKorean:
					return "ko";
				case DALNETRA.DALNETRALanguage.kULArabic:
					return "ar";
				default:
					throw new System.Exception("Language not supported by this method.");
			}
		}

		/// <summary>
		/// Lets callers write language.isAvailable(out expired) over the data manager's
		/// ref-parameter check.
		/// </summary>
		public static bool isAvailable(this DALNETRA.DALNETRALanguage language, out bool isExpired)
		{
			// A local is needed because an out parameter is unassigned on entry and so cannot be
			// passed by ref; starting it at false leaves isExpired false unless the data manager
			// sets it.
			bool theOtherIsExpired = false;
            bool result = AltaLor.DataManager.isLanguageAvailable(language, ref theOtherIsExpired);
			isExpired = theOtherIsExpired;
			return result;
		}
	}
}

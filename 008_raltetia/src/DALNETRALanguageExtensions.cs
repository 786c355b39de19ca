namespace raltetia
{
	public static class DALNETRALanguageExtensions
	{
		public static string GetDisplayableName(this DALNETRA.DALNETRALanguage language)
		{
			switch (language)
			{
				case DALNETRA.DALNETRALanguage.German:
					return Properties.Resources.LanguageDisplayName_German;
				case DALNETRA.DALNETRALanguage.English:
					return Properties.Resources.LanguageDisplayName_English;
				case DALNETRA.DALNETRALanguage.Spanish:
					return Properties.Resources.LanguageDisplayName_Spanish;
				case DALNETRA.DALNETRALanguage.French:
					return Properties.Resources.LanguageDisplayName_French;
				case DALNETRA.DALNETRALanguage.Portuguese:
					return Properties.Resources.LanguageDisplayName_Portuguese;
				case DALNETRA.DALNETRALanguage.Italian:
					return Properties.Resources.LanguageDisplayName_Italian;
				case DALNETRA.DALNETRALanguage.Norwegian:
					return Properties.Resources.LanguageDisplayName_Norwegian;
				case DALNETRA.DALNETRALanguage.Latin:
					return Properties.Resources.LanguageDisplayName_Latin;
				case DALNETRA.DALNETRALanguage.Haitian:
					return Properties.Resources.LanguageDisplayName_Haitian;
				case DALNETRA.DALNETRALanguage.Dutch:
					return Properties.Resources.LanguageDisplayName_Dutch;
				case DALNETRA.DALNETRALanguage.Polish:
					return Properties.Resources.LanguageDisplayName_Polish;
				case DALNETRA.DALNETRALanguage.Russian:
					return Properties.Resources.LanguageDisplayName_Russian;
				case DALNETRA.DALNETRALanguage.Esperanto:
					return Properties.Resources.LanguageDisplayName_Esperanto;
				case DALNETRA.DALNETRALanguage.Chinese:
					return Properties.Resources.LanguageDisplayName_Chinese;
				case DALNETRA.DALNETRALanguage.Klingon:
					return Properties.Resources.LanguageDisplayName_Klingon;
				default:
					throw new System.Exception(language.ToString() + " doesn't have a DisplayableName.");
			}
		}

		public static string AsCultureInfoName(this DALNETRA.DALNETRALanguage language)
		{
			switch (language)
			{
				case DALNETRA.DALNETRALanguage.German:
					return "de";
				case DALNETRA.DALNETRALanguage.English:
					return "en";
				case DALNETRA.DALNETRALanguage.Spanish:
					return "es";
				case DALNETRA.DALNETRALanguage.French:
					return "fr";
				case DALNETRA.DALNETRALanguage.Portuguese:
					return "pt";
				case DALNETRA.DALNETRALanguage.Italian:
					return "it";
				case DALNETRA.DALNETRALanguage.Norwegian:
					return "no";
				case DALNETRA.DALNETRALanguage.Latin:
					return "la";
				case DALNETRA.DALNETRALanguage.Dutch:
					return "nl";
				case DALNETRA.DALNETRALanguage.Polish:
					return "pl";
				case DALNETRA.DALNETRALanguage.Russian:
					return "ru";
				case DALNETRA.DALNETRALanguage.Esperanto:
					return "eo";
				case DALNETRA.DALNETRALanguage.Chinese:
					return "zh";
				case DALNETRA.DALNETRALanguage.Klingon:
					return "tlh";
				case DALNETRA.DALNETRALanguage.Haitian:
					return "ht";
				default:
					throw new System.Exception("Language not supported by this method.");
			}
		}

		public static bool isAvailable(this DALNETRA.DALNETRALanguage language, out bool isExpired)
		{
			bool theOtherIsExpired = false;
            bool result = AltaLor.DataManager.isLanguageAvailable(language, ref theOtherIsExpired);
			isExpired = theOtherIsExpired;
			return result;
		}
	}
}

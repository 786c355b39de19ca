/*
 * Holds module info entries for one search/translation language pair, along with display names
 * derived from that pair. The constructor stores both languages as strings, builds the group name
 * through GetGroupDisplayNames, and then creates the empty collection. Add and Remove change that
 * collection, and bound views can follow the changes because it is an ObservableCollection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;

using DALNETRA;
using raltetia.Tools;
using raltetia;

namespace MelleTra
{
    public class ULModuleInfoGroup
    {
        private ObservableCollection<ULModuleInfo> modules;
        public ObservableCollection<ULModuleInfo> Modules { get { return modules; } }
        public string GroupDisplayName { get; set; }
        public string SearchLanguageDisplayName { get; set; }
        public string TranslationLanguageDisplayName { get; set; }
        public string ULSearchLanguageAsString { get; set; }
        public string ULTranslationLanguageAsString { get; set; }

        public ULModuleInfoGroup(DALNETRALanguage searchLanguage, DALNETRALanguage translationLanguage)
        {
            ULSearchLanguageAsString = searchLanguage.ToString();
            ULTranslationLanguageAsString = translationLanguage.ToString();
            // GetGroupDisplayNames sets SearchLanguageDisplayName, and for an ordinary pair also
            // TranslationLanguageDisplayName, so both can already have values when it returns
            // here.
            GroupDisplayName = GetGroupDisplayNames(searchLanguage, translationLanguage);
            modules = new ObservableCollection<ULModuleInfo>();
        }

        public void Add(ULModuleInfo newModule)
        {
            modules.Add(newModule);
        }

        public void Remove(ULModuleInfo removeModule)
        {
            modules.Remove(removeModule);
        }

        /// <summary>
        /// Picks one of three name forms. With the same language on both sides, it uses a localized
        /// dictionary string. If the translation side is kULSynonyms, it uses a localized thesaurus
        /// string. Any other pair becomes the two displayable names joined with a hyphen. For
        /// example, when search equals translation, the resource key is the search language's enum
        /// name followed by ModuleSelectDictionary.
        /// </summary>
        public string GetGroupDisplayNames(DALNETRALanguage searchLanguage, DALNETRALanguage translationLanguage)
        {
            var sb = new StringBuilder();
            // Checked before kULSynonyms, so a pair where both sides are kULSynonyms gets the
            // dictionary key, not the thesaurus key.
            if (searchLanguage == translationLanguage)
            {
                sb.Append(Properties.Resources.ResourceManager.GetString
                    (searchLanguage.ToString() + "ModuleSelectDictionary", ToolCultureResources.CurrentCulture));
            }
            else if (translationLanguage == DALNETRALanguage.kULSynonyms)
            {
                sb.Append(Properties.Resources.ResourceManager.GetString
                    (searchLanguage.ToString() + "ModuleSelectThesaurus", ToolCultureResources.CurrentCulture));
            }
            else
            {
                sb.Append(searchLanguage.GetDisplayableName());
                sb.Append("-");
                sb.Append(translationLanguage.GetDisplayableName());
                // TranslationLanguageDisplayName is assigned only in this branch, so for
                // dictionary and thesaurus groups it keeps its earlier value.
                TranslationLanguageDisplayName = translationLanguage.GetDisplayableName();
            }
            SearchLanguageDisplayName = searchLanguage.GetDisplayableName();
            // Each of the three cases ends with a space and the localized GroupNameCards string.
            sb.Append(" " + Properties.Resources.GroupNameCards);
            return sb.ToString();
        }
    }
}

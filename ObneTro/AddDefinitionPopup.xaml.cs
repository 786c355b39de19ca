namespace ObneTro
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DALNETRA;
    using raltetia;
    using raltetia.Tools;

    public partial class AddDefinitionPopup : Window 
    {
        protected ObneTroHomePage parent;
        protected DALNETRADMIterator iter;
        protected UserAdditionArgs userAdditionArgs;
        protected bool editingPreviousEntry;

        /// <summary>
        /// Opens the popup to add a new entry; iter and userAdditionArgs stay null, which is fine
        /// only because editingPreviousEntry is false.
        /// </summary>
        public AddDefinitionPopup(ObneTroHomePage parent)
        {
            InitializeComponent();
            this.parent = parent;
            editingPreviousEntry = false;
            PopulateAddDefSearchLanguagePOS();
            PopulateAddDefTranslationLanguagePOS();
            // Assumes the parent's language chooser holds a ULModuleInfo selection; a null would
            // throw here.
            headWordLanguage.Text = (parent.languageChooser.SelectedItem as ULModuleInfo).SearchLanguageDisplayText;
            defLanguage.Text = (parent.languageChooser.SelectedItem as ULModuleInfo).TranslationLanguageDisplayText;
            EnableEventHandling();
        }

        /// <summary>
        /// Opens the popup pre-filled to edit an existing entry; userAdditionArgs carries the term
        /// and the definition being edited.
        /// </summary>
        public AddDefinitionPopup(DALNETRATerm term, DALNETRADefinition definition, DALNETRADMIterator iter, UserAdditionArgs userAdditionArgs, ObneTroHomePage parent)
        {
            InitializeComponent();
            editingPreviousEntry = true;
            this.parent = parent;
            this.iter = iter;
            this.userAdditionArgs = userAdditionArgs;
            PopulateAddDefSearchLanguagePOS();
            PopulateAddDefTranslationLanguagePOS();

            addDefinitionWordHeader.Text = term.mText;
            addDefinitionDef.Text = definition.mText;
            headWordLanguage.Text = (parent.languageChooser.SelectedItem as ULModuleInfo).SearchLanguageDisplayText;
            defLanguage.Text = (parent.languageChooser.SelectedItem as ULModuleInfo).TranslationLanguageDisplayText;
            // No break, so if two entries share the same key the last match stays selected; with
            // no match the default first item set when the list was filled remains.
            foreach (KeyValuePair<string, uint> pair in searchLanguagePOS.Items)
            {
                if (pair.Key == term.mPartOfSpeech)
                {
                    searchLanguagePOS.SelectedItem = pair;
                }
            }
            foreach (KeyValuePair<string, uint> pair in translationLanguagePOS.Items)
            {
                if (pair.Key == definition.mPartOfSpeech)
                {
                    translationLanguagePOS.SelectedItem = pair;
                }
            }
            EnableEventHandling();
        }

        /*
         * Enables event hooks within this popup window.
         */ 
        public void EnableEventHandling()
        {
            addDefinitionCancelButton.Click += this.addDefinitionCancelButton_Click;
            addDefinitionPopupButton.Click += this.addDefinitionPopupButton_Click;
            // A press anywhere on the window background starts a drag of the whole popup.
            this.MouseLeftButtonDown += this.AddDefinitionPopup_MouseLeftButtonDown;
        }


        /* 
         * Allow the popup window to be dragged by the user with the mouse.
         */
        private void AddDefinitionPopup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        /*
         * When the "accept" button is clicked on this popup, it must add a term to one of the user addition dictionaries.
         * It must add the term using the data information contained in this popup.
         * This is followed by pressing F5 (through a DisableEventHandling, SearchBox.Text = string.Empty, EnableEventHandling, SearchBox.Text = text).
         */ 
        private void addDefinitionPopupButton_Click(object sender, RoutedEventArgs e)
        {
            if (editingPreviousEntry == true)
            {
                // Editing replaces the entry: the old definition is deleted once the new term is
                // added, so a definition that can't be modified stops the save here, before
                // anything changes and before the popup closes.
                if (!iter.isDefinitionModifiable(userAdditionArgs.DefinitionID)) throw new Exception("Term marked for deletion can't be modified.");
            }
            // The unboxing cast needs a selected item; it relies on SelectedIndex having been set
            // to 0 when the list was filled, and fails if that list came back empty.
            KeyValuePair<string, uint> searchLanguageDetails = (KeyValuePair<string, uint>)(searchLanguagePOS.SelectedItem);
            KeyValuePair<string, uint> translationLanguageDetails;
            if (translationLanguagePOS.SelectedItem == null)
            {
                // With no translation part of speech (the combo is hidden for a single-language
                // pair), the search-language part of speech is sent for both sides.
                translationLanguageDetails = (KeyValuePair<string, uint>)(searchLanguagePOS.SelectedItem);
            }
            else
            {
                translationLanguageDetails = (KeyValuePair<string, uint>)(translationLanguagePOS.SelectedItem);
            }
            ULModuleInfo selectedLanguagePair = (ULModuleInfo)parent.languageChooser.SelectedItem;
            if (AltaLor.DataManager.addTerm(addDefinitionWordHeader.Text, searchLanguageDetails.Key, searchLanguageDetails.Value, addDefinitionDef.Text, translationLanguageDetails.Key, translationLanguageDetails.Value,
                selectedLanguagePair.SearchLanguage, selectedLanguagePair.TranslationLanguage, selectedLanguagePair.Product, @AltaLor.UserAdditionsDirectory) && editingPreviousEntry == true)
            {
                iter.deleteDefinition(userAdditionArgs.DefinitionID);
            }

            // Clearing the search box while parent handlers are off, then setting the text with
            // them back on, makes the parent see a real text change and re-run the search even
            // when the headword equals the current query.
            parent.DisableEventHandling();
            parent.SearchBox.Text = String.Empty;
            parent.EnableEventHandling();
            parent.SearchBox.Text = addDefinitionWordHeader.Text;
            
            Close();

        }
        /*
        * When the "cancel" button is clicked on this popup, it closes the popup (nothing more).
        */
        private void addDefinitionCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fills the headword part-of-speech list from the data manager for the current language
        /// pair and product.
        /// </summary>
        protected void PopulateAddDefSearchLanguagePOS()
        {
            DALNETRADataManager dm = AltaLor.DataManager;
            ULModuleInfo currentModuleInfo = (ULModuleInfo)(parent.languageChooser.SelectedItem);
            DALNETRAPair<string, uint>[] searchLanguagePOSPairs = dm.getAdditionsPartsOfSpeech(currentModuleInfo.SearchLanguage, currentModuleInfo.TranslationLanguage, currentModuleInfo.Product);
            ObservableCollection<KeyValuePair<string, uint>> listToUpdate = new ObservableCollection<KeyValuePair<string, uint>>();
            for (int partOfSpeechIndex = 0; partOfSpeechIndex < searchLanguagePOSPairs.Length; partOfSpeechIndex++)
            {
                KeyValuePair<string, uint> posPair = new KeyValuePair<string, uint>(searchLanguagePOSPairs[partOfSpeechIndex].mFirst, searchLanguagePOSPairs[partOfSpeechIndex].mSecond);
                listToUpdate.Add(posPair);
            }
            searchLanguagePOS.ItemsSource = listToUpdate;
            // Selecting the first item by default lets Accept run without the user choosing; an
            // empty list leaves no selection.
            searchLanguagePOS.SelectedIndex = 0;

        }
        protected void PopulateAddDefTranslationLanguagePOS()
        {
            ULModuleInfo currentModuleInfo = (ULModuleInfo)(parent.languageChooser.SelectedItem);
            // The translation combo is hidden when both languages are the same or the translation
            // language is kULSynonyms, and it is then left without items or a selection.
            if(currentModuleInfo.SearchLanguage == currentModuleInfo.TranslationLanguage || currentModuleInfo.TranslationLanguage == DALNETRALanguage.kULSynonyms)
            {
                translationLanguagePOS.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                translationLanguagePOS.Visibility = Visibility.Visible;
            }
            DALNETRADataManager dm = AltaLor.DataManager;
            // The argument order is swapped from the search-language call so the parts of speech
            // come from the translation language's side.
            DALNETRAPair<string, uint>[] translationLanguagePOSPairs = dm.getAdditionsPartsOfSpeech(currentModuleInfo.TranslationLanguage, currentModuleInfo.SearchLanguage, currentModuleInfo.Product);
            ObservableCollection<KeyValuePair<string, uint>> listToUpdate = new ObservableCollection<KeyValuePair<string, uint>>();
            for (int partOfSpeechIndex = 0; partOfSpeechIndex < translationLanguagePOSPairs.Length; partOfSpeechIndex++)
            {
                KeyValuePair<string, uint> posPair = new KeyValuePair<string, uint>(translationLanguagePOSPairs[partOfSpeechIndex].mFirst, translationLanguagePOSPairs[partOfSpeechIndex].mSecond);
                listToUpdate.Add(posPair);
            }
            translationLanguagePOS.ItemsSource = listToUpdate;
            translationLanguagePOS.SelectedIndex = 0;

        }
    }

}

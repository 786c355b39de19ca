/*
 * Adds flashcards to the module group selected in the parent page's language chooser, and can fill
 * the second side from a dictionary module picked in the popup. The constructor binds the filtered
 * module list and then wires the handlers; typing in side one or leaving it runs AutoComplete. Add
 * saves the card, refreshes the parent's views and clears the fields, and closing the window
 * unbinds the module source. The file also holds a comparer that orders cards by a random
 * permutation, and a journal state that reselects a module when navigation history is replayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows.Data;
using raltetia.Tools;
using DALNETRA;
using raltetia;

namespace MelleTra
{
	/// <summary>
	/// Interaction logic for AddCardsPopup.xaml
	/// </summary>
	public partial class AddCardsPopup : Window
	{
        /// <summary>
        /// Supplies the selected module group, the cards list view and the stored-cards provider
        /// that is refreshed after each addition.
        /// </summary>
        private MelleTraHomePage parent;
		private CollectionViewSource autoCompleteCVS;

		public AddCardsPopup(MelleTraHomePage parent)
        {
			this.InitializeComponent();
            this.parent = parent;
			
			this.autoCompleteCVS = (CollectionViewSource)this.Resources["AutoCompleteModules"];
			autoCompleteCVS.Source = (parent.languageChooser.SelectedItem as ULModuleInfoGroup).Modules;
			
			autoCompleteCheckBox.IsChecked = AltaLor.AutoCompleteFlashCards;
			// The count is taken after the filtered source is bound, so zero means no module of
			// the group passes AutoCompleteModules_Filter.
			if (autoCompleteDictionaryPref.Items.Count < 1)
			{
				this.DisableAutoComplete();
			}
			this.EnableEventHandling();
			
			this.addCardSide1Text.Focus();
        }
		
		/// <summary>
		/// Opens with a word already in side one and a dictionary module already chosen.
		/// </summary>
		public AddCardsPopup(MelleTraHomePage parent, string word, ULModuleInfo module)
			: this(parent)
		{
			this.addCardSide1Text.Text = word;
	        this.autoCompleteDictionaryPref.SelectedItem = module;
			// Setting the text already ran AutoComplete through TextChanged, but before the module
			// was selected, so this call fills side two using the chosen module.
			this.AutoComplete();
		}
		
		public void EnableEventHandling()
		{
			this.addCardButton.Click += new RoutedEventHandler(this.addCardButton_Click);
			this.addCardCancelButton.Click += new RoutedEventHandler(this.addCardCancelButton_Click);
			this.addCardSide1Text.LostFocus += new RoutedEventHandler(this.addCardSide1Text_LostFocus);
			this.addCardSide1Text.TextChanged += new TextChangedEventHandler(this.addCardSide1Text_TextChanged);
			this.MouseLeftButtonDown += new MouseButtonEventHandler(this.AddCardsPopup_MouseLeftButtonDown);
			this.Closed += new EventHandler(this.AddCardsPopup_Closed);
		}
		
		private void addCardSide1Text_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.AutoComplete();
		}
		
		private void AddCardsPopup_Closed(object sender, EventArgs e)
		{
			// Detaches the closed popup's combo box and view from the parent's module collection.
			BindingOperations.ClearBinding(autoCompleteDictionaryPref, ItemsControl.ItemsSourceProperty);
			autoCompleteCVS.Source = null;
		}
		
        private void AddCardsPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void addCardButton_Click(object sender, RoutedEventArgs e)
        {
            // Add Card to data
            ULModuleInfoGroup infoGroup = parent.languageChooser.SelectedItem as ULModuleInfoGroup;

            // An empty group name falls back to the default group label.
            string groupName = this.addCardGroup.Text;
            if (String.IsNullOrEmpty(groupName))
                groupName = Properties.Resources.AddCardGroupLabel;

            // The display order is the group's current card count, e.g. 3 for a group that already
            // holds three cards.
            ULFlashcard newCard = new ULFlashcard(groupName,
                this.addCardSide1Text.Text, this.addCardSide2Text.Text, true,
                FlashcardsData.GetGroup(groupName).Count, infoGroup.GroupDisplayName,
                infoGroup.ULSearchLanguageAsString, infoGroup.ULTranslationLanguageAsString);

            // Each card is saved as soon as it is added, not when the popup closes.
            FlashcardsData.Add(newCard);
            FlashcardsData.Save();
            (parent.FindResource("StoredCardsProvider") as ObjectDataProvider).Refresh();
			// Refresh the cards list view without reloading the cards for the module.
			ICollectionView view = CollectionViewSource.GetDefaultView(parent.cardsListView.ItemsSource);
			view.Refresh();

            // The parent re-checks its empty-state frame, since the list may have gone from empty
            // to non-empty.
            parent.SetNoCardsFrameVisibility();

            // Clear text and get ready for next addition
            this.addCardSide1Text.Text = String.Empty;
            this.addCardSide2Text.Text = String.Empty;
            this.addCardSide1Text.Focus();
	
			// The checkbox preference is stored only when a card is added; closing without adding
			// keeps the old setting.
			AltaLor.AutoCompleteFlashCards = this.autoCompleteCheckBox.IsChecked.Value;
        }

        private void addCardCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void addCardSide1Text_LostFocus(object sender, RoutedEventArgs e)
        {
            this.AutoComplete();
        }
		
		private void DisableAutoComplete()
		{
			this.autoCompleteCheckBox.IsEnabled = false;
			this.autoCompleteDictionaryPref.IsEnabled = false;
			this.autoCompleteDictionariesLabel.Foreground = SystemColors.InactiveCaptionTextBrush;
			this.autoCompleteDisabledMsg.Visibility = Visibility.Visible;
		}
		
		/// <summary>
		/// Accepts only modules of the three listed products; every other module is hidden from the
		/// dictionary list.
		/// </summary>
		private void AutoCompleteModules_Filter(object sender, FilterEventArgs e)
		{
			ULModuleInfo info = e.Item as ULModuleInfo;
			
			if (info.Product == DALNETRAProduct.kULValdavanProduct ||
			    info.Product == DALNETRAProduct.kULMedicalProduct ||
				info.Product == DALNETRAProduct.kULRenmelixGeneralProduct)
				e.Accepted = true;
			else
				e.Accepted = false;
		}
		
		private void AutoComplete()
		{
			// A null IsChecked counts as unchecked; when it runs, it replaces whatever is in side
			// two.
			if (autoCompleteCheckBox.IsChecked.GetValueOrDefault() && !String.IsNullOrEmpty(this.addCardSide1Text.Text))
			{
				ULModuleInfo info = this.autoCompleteDictionaryPref.SelectedItem as ULModuleInfo;
				if (info == null)
					return;
	            this.addCardSide2Text.Text = AltaLor.DataManager.autoCompleteFlashcard(
	                this.addCardSide1Text.Text, info.SearchLanguage, info.TranslationLanguage, info.Product);
			}
		}
	}
	
	/// <summary>
	/// Builds a random permutation of the stored cards once, at construction; Compare then ranks
	/// two cards by their slots in it.
	/// </summary>
	class ShuffleSortCards : IComparer
	{
		private ObservableCollection<ULFlashcard> cards;
		private List<ULFlashcard> shuffledCards;
		/// <summary>
		/// Slots not yet given a card; each draw removes one, so no slot is used twice.
		/// </summary>
		private List<int> possibleIndexes;
		
		public ShuffleSortCards()
		{
			cards = FlashcardsData.StoredCards();
			shuffledCards = new List<ULFlashcard>(cards.Count);
			possibleIndexes = new List<int>(cards.Count);
			
			// Null placeholders let cards be written straight into their drawn slots.
			for (int n = 0; n < cards.Count; n++)
			{
				this.possibleIndexes.Add(n);
				this.shuffledCards.Add(null);
			}
			
			Random random = new Random();
			
			for (int n = 0; n < cards.Count; n++)
			{
				// With three cards the free slots start as [0,1,2]; drawing index 1 puts card 0 in
				// slot 1 and leaves [0,2].
				int index = random.Next(0,this.possibleIndexes.Count);
				System.Console.WriteLine("index=" + index + " Possibleindexcount=" + this.possibleIndexes.Count);
				this.shuffledCards[this.possibleIndexes[index]] = cards[n];
				System.Console.WriteLine("Inserting card with group " + cards[n].Group + " " + cards[n].DisplayOrder + " at position " + this.possibleIndexes[index]);
				this.possibleIndexes.RemoveAt(index);
			}
		}
		
		public int Compare(object x, object y)
		{
			// IndexOf is a linear search by equality; a card not in the shuffled list gets -1 and
			// sorts before all others.
			int xIndex = this.shuffledCards.IndexOf((x as ULFlashcard));
			int yIndex = this.shuffledCards.IndexOf((y as ULFlashcard));
			if(xIndex < yIndex)
			{
				return -1;
			}
			else if(xIndex > yIndex)
			{
				return 1;
			}
			return 0;
		}
	}
	
    [Serializable]
    public class MelleTraState : CustomContentState
    {
        /// <summary>
        /// True only while Replay reselects the module on an already active page.
        /// </summary>
        protected bool isCurrentlyReplaying = false;

        public int SelectedModuleIndex { get; set; }

        public bool IsCurrentlyReplaying
        {
            get
            {
                return this.isCurrentlyReplaying;
            }
        }

        public MelleTraState(int selectedModuleIndex)
        {
            this.SelectedModuleIndex = selectedModuleIndex;    
        }

        public override string JournalEntryName
        {
            get
            {
                return Properties.Resources.DisplayName;
            }
        }

        /// <summary>
        /// If the tool is already shown, it reselects the saved module in place; otherwise it
        /// selects the tool's agent and navigates to its home page, passing this state along.
        /// </summary>
        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
            MainForm window = (MainForm)System.Windows.Application.Current.MainWindow;
            ULWPFToolAgent agent = window.toolboxListBox.SelectedValue as ULWPFToolAgent;
            if (agent != null && agent is MelleTraAgent)
            {
                MelleTraHomePage page = (MelleTraHomePage)navigationService.Content;
                this.isCurrentlyReplaying = true;
                // Page text is refreshed only when the application culture has changed since the
                // tools' culture was last set.
                if (ToolCultureResources.CurrentCulture != AltaLor.GetCurrentCulture())
                {
                    ToolCultureResources.UpdateToolsCulture(page);
                }
                // Handlers are off while the module is selected, so the selection is not handled
                // as a new user choice.
                page.DisableEventHandling();
                page.SelectModuleInLanguageChooser(this.SelectedModuleIndex);
                page.EnableEventHandling();
                this.isCurrentlyReplaying = false;
            }
            else
            {
                agent = window.GetToolBox().GetAgentWithName("MelleTraAgent");
                // The window's handler is detached while the agent is selected in code, so its own
                // selection-change logic does not run, and it is reattached afterwards.
                window.toolboxListBox.SelectionChanged -= window.toolboxListBox_SelectionChanged;
                window.toolboxListBox.SelectedItem = agent;
                window.toolboxListBox.SelectionChanged += window.toolboxListBox_SelectionChanged;
                List<object> state = new List<object>();
                state.Add(this);
                AltaLor.NavigateToToolsHomepage(agent, null, state);
            }
        }
    }
}

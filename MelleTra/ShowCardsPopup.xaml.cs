/*
 * A draggable dialog that collects display options for a flashcard session and opens a
 * FlashcardsDisplay window with them. On creation it fills the group list from stored cards of the
 * language chosen on the parent page. On confirm it reads the auto-advance delay and the shuffle
 * and side choices, passes them on, then closes itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using raltetia;

namespace MelleTra
{
	/// <summary>
	/// Interaction logic for ShowCardsPopup.xaml
	/// </summary>
	public partial class ShowCardsPopup : Window
	{
		protected MelleTraHomePage parent;
		protected MainForm mainWindow;
		
        public MainForm MainWindow
        {
            get
            {
                if (mainWindow == null)
                    mainWindow = Application.Current.MainWindow as MainForm;
                return mainWindow;
            }
        }

		public ShowCardsPopup(MelleTraHomePage parent)
		{
			// The XAML controls must exist before the group list and click handlers are attached
			// to them.
			this.InitializeComponent();
			this.parent = parent;
			SetPossibleDisplayGroups();
			EnableEventHandling();
		}
		
		public void EnableEventHandling()
		{
			showCards.Click += new RoutedEventHandler(showCards_Click);
			showCardsCancel.Click += new RoutedEventHandler(showCardsCancel_Click);
			MouseLeftButtonDown += new MouseButtonEventHandler(ShowCardsPopup_MouseLeftButtonDown);
		}
		
		void ShowCardsPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.DragMove();
		}
		
		void showCardsCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
		
		void showCards_Click(object sender, RoutedEventArgs e)
		{	
			// Stays -1 when auto-advance is off or when the selected text matches none of the
			// choices below.
			int viewLength = -1;
			if (autoAdvanceCheckBox.IsChecked == true)
			{
				// Choices are matched by their displayed text, so the combo box items and
				// Resources must be in the same culture for a match.
				if ((autoAdvanceComboBox.SelectedValue as TextBlock).Text == Properties.Resources.OneSecChoice)
				{
					viewLength = 1;
				}
				else if ((autoAdvanceComboBox.SelectedValue as TextBlock).Text == Properties.Resources.TwoSecChoice)
				{
					viewLength = 2;
				}
				else if ((autoAdvanceComboBox.SelectedValue as TextBlock).Text == Properties.Resources.ThreeSecChoice)
				{
					viewLength = 3;
				}
				else if ((autoAdvanceComboBox.SelectedValue as TextBlock).Text == Properties.Resources.FiveSecChoice)
				{
					viewLength = 5;
				}
				else if ((autoAdvanceComboBox.SelectedValue as TextBlock).Text == Properties.Resources.TenSecChoice)
				{
					viewLength = 10;
				}
			}
			
			bool shuffle = false;
			if (shuffleCheckBox.IsChecked == true)
			{
				shuffle = true;
			}
			
			// Stays -1 when neither side item is selected.
			int sideChoice = -1;
			if (side1Choice.IsSelected)
			{
				sideChoice = 1;
			}
			else if (side2Choice.IsSelected)
			{
				sideChoice = 2;
			}
			
			// The group may be the all-groups label added in SetPossibleDisplayGroups, passed on
			// as a plain string.
			FlashcardsDisplay fcd = new FlashcardsDisplay(shuffle, viewLength, (parent.languageChooser.SelectedItem as ULModuleInfoGroup).GroupDisplayName, groupChoices.SelectedItem as string, sideChoice);
			fcd.Owner = MainWindow;
			fcd.Show();
			this.Close();
		}
		
		//Called when the popup is created.
		//Current culture of resources will apply automatically. 
		public void SetPossibleDisplayGroups()
		{
			//Collect all stored groups for the collection.
			ObservableCollection<string> groups = new ObservableCollection<string>();
			// The all-groups label always comes first. Example: cards of the current language with
			// groups A, B, A give [all, A, B].
			groups.Add(Properties.Resources.DisplayAllGroupsLabel);
			ObservableCollection<ULFlashcard> flashcards = FlashcardsData.StoredCards();
			// Used only as a set of group names already added; the stored value is ignored.
			Dictionary<string, int> groupTestDict = new Dictionary<string, int>();
			for (int i = 0; i < flashcards.Count; i++)
			{
				if (flashcards[i].ModuleGroupDisplayName == (parent.languageChooser.SelectedItem as ULModuleInfoGroup).GroupDisplayName && groupTestDict.ContainsKey(flashcards[i].Group) == false)
				{
					groups.Add(flashcards[i].Group);
					groupTestDict.Add(flashcards[i].Group, 1);
				}
			}
			
			groupChoices.ItemsSource = groups;
		}
	}
}

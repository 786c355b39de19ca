/*
 * Runs the flashcard home page: a grid of stored cards, filtered to the language pair picked in a
 * dropdown of installed dictionaries, where cards can be reordered by drag and drop, deleted or
 * edited in place, with popups to add or play cards. The constructor builds the dropdown, and
 * EnableEventHandling then hooks the grid, the filter and three keyboard commands onto the main
 * window. DisableEventHandling undoes most of that, and the two are paired around menu rebuilds
 * and navigation. Card order is each card's DisplayOrder within its group: ReorderGroup shifts the
 * other cards before a move or delete, then FlashcardsData is saved and the views refreshed. The
 * page also gives its selected dropdown index to the navigation journal, and can replay a state
 * passed to it once it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.IO;

using raltetia;
using raltetia.Tools;
using DALNETRA;

namespace MelleTra {
    /// <summary>
    /// Interaction logic for MelleTraHomePage.xaml
    /// </summary>
    public partial class MelleTraHomePage : Page, IProvideCustomContentState {
        

        /// <summary>
        /// Resolved lazily from the application's main window and cached; null when that window is
        /// not a MainForm.
        /// </summary>
        public raltetia.MainForm MainWindow {
            get {
                if (mainWindow == null) {
                    mainWindow = Application.Current.MainWindow as raltetia.MainForm;
                }
                return mainWindow;
            }
        }

        /// <summary>
        /// Looks the box up through the mainWindow field, which a prior read of MainWindow fills
        /// (the constructor does one); the result is cached.
        /// </summary>
        public TextBox SearchBox {
            get {
                if (searchBox == null) {
                    searchBox = mainWindow.FindResource("searchBox") as TextBox;
                }
                return searchBox;
            }
        }

        /// <summary>
        /// The three commands are static and shared by every instance, while every page builds its
        /// own input and command bindings; EnableEventHandling attaches those bindings to the main
        /// window, so the shortcuts work anywhere in it.
        /// </summary>
        public static RoutedCommand changeDictionaryRoutedCommand = new RoutedCommand();
        protected InputBinding changeDictionaryInputBinding;
        protected CommandBinding changeDictionaryCommandBinding;

        public static RoutedCommand newCardRoutedCommand = new RoutedCommand();
        protected InputBinding newCardInputBinding;
        protected CommandBinding newCardCommandBinding;

        public static RoutedCommand playRoutedCommand = new RoutedCommand();
        protected InputBinding playInputBinding;
        protected CommandBinding playCommandBinding;

		protected raltetia.MainForm mainWindow;

		protected CollectionViewSource cvs;

		protected object targetItem;

		/// <summary>
		/// Row and card where a drag started, then the row and card currently under the pointer; a
		/// null dragSourceItem makes the drag handlers ignore the event, and it is reset once
		/// DoDragDrop returns.
		/// </summary>
		protected DataGridRow dragSourceItemContainer;
		protected DataGridRow dragTargetItemContainer;
		protected ULFlashcard dragSourceItem;
		protected ULFlashcard dragTargetItem;
		protected Point dragCurrentMousePosition;
		/// <summary>
		/// Set on mouse-down; a drag starts only after the pointer moves the system minimum
		/// distance from here.
		/// </summary>
		protected Point possibleDragStart;
		/// <summary>
		/// Display order the dragged card would take: the target row's order, or one more when the
		/// pointer is over the row's lower half.
		/// </summary>
		protected int dragInsertionIndex;
		protected bool isInFirstHalf;
		/// <summary>
		/// Set by the state constructor, replayed once in MelleTraHomePage_Loaded, then dropped.
		/// </summary>
		private MelleTraState stateForReplayingWhenDoneLoading;

		protected CardDragAdorner draggedAdorner;
		protected DragInsertionAdorner dragInsertionAdorner;

		protected TextBox searchBox;

		protected MelleTraJSResponder jsResponder = new MelleTraJSResponder();

        /// <summary>
        /// InitializeComponent must run first so the named controls and the cvs resource exist, and
        /// cvs is read before EnableEventHandling, which subscribes to its Filter event. The
        /// shortcuts set up here are Ctrl+M to cycle the dictionary, F5 to play and Ctrl+N to add a
        /// card.
        /// </summary>
        public MelleTraHomePage() {
            InitializeComponent();

            PopulateLanguageMenu();

            cvs = Resources["cvs"] as CollectionViewSource;

            changeDictionaryInputBinding = new InputBinding(changeDictionaryRoutedCommand, new KeyGesture(Key.M, ModifierKeys.Control));
            changeDictionaryCommandBinding = new CommandBinding(changeDictionaryRoutedCommand);
            changeDictionaryCommandBinding.Executed += new ExecutedRoutedEventHandler(changeDictionaryCommandBinding_Executed);

            playInputBinding = new InputBinding(playRoutedCommand, new KeyGesture(Key.F5));
            playCommandBinding = new CommandBinding(playRoutedCommand);
            playCommandBinding.Executed += new ExecutedRoutedEventHandler(playCommandBinding_Executed);
            play.Command = playRoutedCommand;

            newCardInputBinding = new InputBinding(newCardRoutedCommand, new KeyGesture(Key.N, ModifierKeys.Control));
            newCardCommandBinding = new CommandBinding(newCardRoutedCommand);
            newCardCommandBinding.Executed += new ExecutedRoutedEventHandler(newCardCommandBinding_Executed);
            addCard.Command = newCardRoutedCommand;

            // Scripts in the no-cards web page call into jsResponder.
            noCardsFrame.ObjectForScripting = jsResponder;

            ((NavigationWindow)MainWindow).Navigating += new NavigatingCancelEventHandler(MainWindow_Navigating);
			
            EnableEventHandling();

			ToolCultureResources.UpdateToolsCulture(this);

			// Picks between the grid and the no-cards page from the filtered count, which now
			// reflects the first dropdown group selected by PopulateLanguageMenu.
			SetNoCardsFrameVisibility();

			cardsListView.Focus();			
        }

		/// <summary>
		/// Replay waits until the page has loaded, through the Loaded hook set in
		/// MainWindow_Navigating.
		/// </summary>
		public MelleTraHomePage(MelleTraState state)
			: this() {
			stateForReplayingWhenDoneLoading = state;
		}

		/// <summary>
		/// Selects the dropdown group holding the module so the pair's cards are listed, then opens
		/// the add popup with the word and module; Show, unlike the Ctrl+N handler's ShowDialog,
		/// returns at once.
		/// </summary>
		public MelleTraHomePage(string word, ULModuleInfo module)
			: this() {
			SelectLanguageChooserFromModule(module);
			AddCardsPopup popup = new AddCardsPopup(this, word, module);
			popup.Owner = MainWindow;
			popup.Show();
		}

		/// <summary>
		/// Groups dictionaries by their (first, second) language pair. A group that receives
		/// another module is removed and re-added, which moves it to the end, so groups are ordered
		/// by the last dictionary seen for their pair: pairs listed A, B, A give B, A. The first
		/// group is selected when any exist.
		/// </summary>
		protected void PopulateLanguageMenu() {
			ObservableCollection<ULModuleInfoGroup> availableModulesGroups = new ObservableCollection<ULModuleInfoGroup>();
			Dictionary<KeyValuePair<DALNETRALanguage, DALNETRALanguage>, ULModuleInfoGroup> groupsByLanguagePair =
				new Dictionary<KeyValuePair<DALNETRALanguage, DALNETRALanguage>, ULModuleInfoGroup>();
			DALNETRAModuleType[] dictionaryList = AltaLor.DataManager.getDictionaryList();
			foreach (DALNETRAModuleType dict in dictionaryList) {
				string imagePath;
				if (dict.mProduct == DALNETRAProduct.kULCEDLiteProduct || dict.mProduct == DALNETRAProduct.kULCEDProduct
					|| dict.mProduct == DALNETRAProduct.kULCEDProProduct || dict.mProduct == DALNETRAProduct.kULDranoroAdvancedProduct
					|| dict.mProduct == DALNETRAProduct.kULDranoroProduct || dict.mProduct == DALNETRAProduct.kULCollinsProduct
					|| dict.mProduct == DALNETRAProduct.kULConciseProduct) {
					imagePath = Path.Combine(AltaLor.SupportFilesDirectoryPath, "ObneTro\\ULDictionaryCollins.png");
				}
				else if (dict.mProduct == DALNETRAProduct.kULValdavanProduct) {
					imagePath = Path.Combine(AltaLor.SupportFilesDirectoryPath, "ObneTro\\ULDictionaryValdavan.png");
				}
				else if (dict.mProduct == DALNETRAProduct.kULRenmelixGeneralProduct || dict.mProduct == DALNETRAProduct.kULRenmelixManualProduct) {
					imagePath = Path.Combine(AltaLor.SupportFilesDirectoryPath, "ObneTro\\VOX_tiny.png");
				}
				KeyValuePair<DALNETRALanguage, DALNETRALanguage> languagePair = new KeyValuePair<DALNETRALanguage, DALNETRALanguage>(dict.mFirstLanguage, dict.mSecondLanguage);
				ULModuleInfo regularModule = new ULModuleInfo(dict.mFirstLanguage, dict.mSecondLanguage, dict.mProduct);
				ULModuleInfo reversedModule = null;
				// A reversed module joins the forward pair's group; no separate group is made for
				// the swapped pair.
				if (regularModule.IsReversible) {
					reversedModule = regularModule.CreateReversedModule();
				}
				if (!groupsByLanguagePair.ContainsKey(languagePair)) {
					ULModuleInfoGroup grp = new ULModuleInfoGroup(dict.mFirstLanguage, dict.mSecondLanguage);
					grp.Add(regularModule);
					if (reversedModule != null) {
						grp.Add(reversedModule);
					}
					availableModulesGroups.Add(grp);
					groupsByLanguagePair[languagePair] = grp;
				}
				else {
					availableModulesGroups.Remove(groupsByLanguagePair[languagePair]);
					groupsByLanguagePair[languagePair].Add(regularModule);
					if (reversedModule != null) {
						groupsByLanguagePair[languagePair].Add(reversedModule);
					}
					availableModulesGroups.Add(groupsByLanguagePair[languagePair]);
				}
			}
			languageChooser.ItemsSource = availableModulesGroups;
			if (languageChooser.Items.Count > 0) {
				languageChooser.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Removes the handlers and window bindings that EnableEventHandling adds, except the
		/// dropdown's SelectionChanged; calling it before Enable keeps the removed ones from being
		/// registered twice. The new delegate instances still match, since delegates compare by
		/// target and method.
		/// </summary>
		public void DisableEventHandling() {
			AltaLor.EventCoordinatior.InterfaceLanguageDidChange -= new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
			cvs.Filter -= new FilterEventHandler(ListViewFilter);
			cardsListView.MouseMove -= new MouseEventHandler(cardsListView_MouseMove);
			cardsListView.DragEnter -= new DragEventHandler(cardsListView_DragEnter);
			cardsListView.DragLeave -= new DragEventHandler(cardsListView_DragLeave);
			cardsListView.DragOver -= new DragEventHandler(cardsListView_DragOver);
			cardsListView.Drop -= new DragEventHandler(cardsListView_Drop);
			cardsListView.CellEditEnding -= new EventHandler<DataGridCellEditEndingEventArgs>(cardsListView_CellEditEnding);
			cardsListView.MouseDown -= new MouseButtonEventHandler(cardsListView_MouseDown);
			
			// The bindings live on the main window, so they keep firing for this page until
			// removed here.
			MainWindow.InputBindings.Remove(changeDictionaryInputBinding);
			MainWindow.CommandBindings.Remove(changeDictionaryCommandBinding);
			MainWindow.InputBindings.Remove(playInputBinding);
			MainWindow.CommandBindings.Remove(playCommandBinding);
			MainWindow.InputBindings.Remove(newCardInputBinding);
			MainWindow.CommandBindings.Remove(newCardCommandBinding);
		}
 
		public void EnableEventHandling() {
			AltaLor.EventCoordinatior.InterfaceLanguageDidChange += new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
			cvs.Filter += new FilterEventHandler(ListViewFilter);
			languageChooser.SelectionChanged += new SelectionChangedEventHandler(languageChooser_SelectionChanged);
			cardsListView.MouseMove += new MouseEventHandler(cardsListView_MouseMove);
			cardsListView.DragEnter += new DragEventHandler(cardsListView_DragEnter);
			cardsListView.DragLeave += new DragEventHandler(cardsListView_DragLeave);
			cardsListView.DragOver += new DragEventHandler(cardsListView_DragOver);
			cardsListView.Drop += new DragEventHandler(cardsListView_Drop);
			cardsListView.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(cardsListView_CellEditEnding);
			cardsListView.MouseDown += new MouseButtonEventHandler(cardsListView_MouseDown);
			
			MainWindow.InputBindings.Add(changeDictionaryInputBinding);
			MainWindow.CommandBindings.Add(changeDictionaryCommandBinding);
			MainWindow.InputBindings.Add(playInputBinding);
			MainWindow.CommandBindings.Add(playCommandBinding);
			MainWindow.InputBindings.Add(newCardInputBinding);
			MainWindow.CommandBindings.Add(newCardCommandBinding);
		}

		/// <summary>
		/// Items counts only cards passing the language filter, so F5 does nothing when the
		/// selected pair has no cards.
		/// </summary>
		public void playCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
			if (cardsListView.Items.Count > 0) {
				ShowCardsPopup popup = new ShowCardsPopup(this);
				popup.Owner = MainWindow;
				popup.ShowDialog();
			}
		}

		public void newCardCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
			AddCardsPopup popup = new AddCardsPopup(this);
			popup.Owner = MainWindow;
			popup.ShowDialog();
		}

		public void changeDictionaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
			SelectNextModuleInLanguageChooser();
		}

		/// <summary>
		/// The dragged image follows the pointer, and the insertion marker is redrawn for whichever
		/// half of the row is under it.
		/// </summary>
		private void cardsListView_DragOver(object sender, DragEventArgs e) {
			DecideDropTarget(e);

			// Update position of the drag item adorner			
			if (dragSourceItem != null) {
				ShowDraggedAdorner(e.GetPosition(cardsListView));
				UpdateDragInsertionAdornerPosition();
			}

			e.Handled = true;
		}

		/// <summary>
		/// The insertion marker is created only when the drag enters over a row.
		/// </summary>
		private void cardsListView_DragEnter(object sender, DragEventArgs e) {
			DecideDropTarget(e);

			if (dragSourceItem != null) {
				ShowDraggedAdorner(e.GetPosition(cardsListView));
				CreateDragInsertionAdorner();
			}

			e.Handled = true;
		}

		/// <summary>
		/// Only the insertion marker goes on leave; the dragged image stays until a drop or the end
		/// of the drag.
		/// </summary>
		private void cardsListView_DragLeave(object sender, DragEventArgs e) {
			if (dragSourceItem != null) {
				RemoveDragInsertionAdorner();
			}

			e.Handled = true;
		}

		/// <summary>
		/// A drop away from any row has Effects set to None by DecideDropTarget, and a drop on the
		/// card's own row is skipped, so neither moves anything.
		/// </summary>
		private void cardsListView_Drop(object sender, DragEventArgs e) {
			if (dragSourceItem != null) {
				if ((e.Effects & DragDropEffects.Move) != 0 && dragSourceItem != dragTargetItem) {
					// Cross-group move. The target group opens the slot first, while the source
					// card still belongs to the old group, so the card does not shift itself. The
					// card then closes its old gap while it is still among the old group's cards,
					// and only then changes group.
					if (dragSourceItem.Group != dragTargetItem.Group) {
						ReorderGroup(dragInsertionIndex, -1, dragTargetItem.Group);
						ReorderGroup(-1, dragSourceItem.DisplayOrder, dragSourceItem.Group);
						dragSourceItem.Group = dragTargetItem.Group;
						dragSourceItem.DisplayOrder = dragInsertionIndex;
					}
					else {
						// Same group, orders 0 to 4, card 1 dropped below card 3 (index 4):
						// ReorderGroup lowers cards 2 and 3 to 1 and 2, and the card becomes 3.
						// Card 3 dropped above card 1 (index 1): cards 1 and 2 become 2 and 3, and
						// the card becomes 1.
						ReorderGroup(dragInsertionIndex, dragSourceItem.DisplayOrder, dragSourceItem.Group);
						if (dragInsertionIndex > dragSourceItem.DisplayOrder) {
							dragSourceItem.DisplayOrder = dragInsertionIndex - 1;
						}
						else {
							dragSourceItem.DisplayOrder = dragInsertionIndex;
						}
					}
					// Saved first, then the provider reloads and the view refreshes so the grid
					// shows the new order.
					FlashcardsData.Save();
					(FindResource("StoredCardsProvider") as ObjectDataProvider).Refresh();
					ICollectionView cardsView = CollectionViewSource.GetDefaultView(cardsListView.ItemsSource);
					cardsView.Refresh();
				}
				RemoveDraggedAdorner();
				RemoveDragInsertionAdorner();
			}
			e.Handled = true;
		}

		private void cardsListView_MouseDown(object sender, MouseButtonEventArgs e) {
			// Start point for IsMovementBigEnough.
			possibleDragStart = e.GetPosition(cardsListView);
		}

		/// <summary>
		/// DoDragDrop blocks until the drag ends, so the cleanup after it runs only once the drop
		/// or cancel is done.
		/// </summary>
		private void cardsListView_MouseMove(object sender, MouseEventArgs e) {
			if (e.LeftButton == MouseButtonState.Pressed) {
				dragCurrentMousePosition = e.GetPosition(cardsListView);

				if (IsMovementBigEnough(dragCurrentMousePosition)) {
					dragSourceItemContainer = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);

					if (dragSourceItemContainer != null) {
						dragSourceItem = dragSourceItemContainer.DataContext as ULFlashcard;
					}

					// Rows in edit mode never start a drag, so dragging inside an editing cell
					// stays with the editor.
					if (dragSourceItem != null && !dragSourceItemContainer.IsEditing) {
						DragDrop.DoDragDrop(dragSourceItemContainer, dragSourceItem, DragDropEffects.Move);
						RemoveDraggedAdorner();
						dragSourceItem = null;
					}
				}
			}
		}
		/// <summary>
		/// The gap is closed while the card still belongs to its group, then the card is removed,
		/// the data saved and the views refreshed; the page may switch to the no-cards frame if the
		/// pair is now empty.
		/// </summary>
		private void CardDeleteButton_Click(object sender, RoutedEventArgs e) {
			DataGridRow deletionCandidateRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
			if (deletionCandidateRow != null) {
				ULFlashcard cardToDelete = deletionCandidateRow.DataContext as ULFlashcard;
				ReorderGroup(-1, cardToDelete.DisplayOrder, cardToDelete.Group);
				FlashcardsData.Remove(cardToDelete);
				FlashcardsData.Save();
				(FindResource("StoredCardsProvider") as ObjectDataProvider).Refresh();
				ICollectionView cardsView = CollectionViewSource.GetDefaultView(cardsListView.ItemsSource);
				cardsView.Refresh();
				SetNoCardsFrameVisibility();
			}
		}

		/// <summary>
		/// The grid commits the cell to the card only after this event, so the edited text is
		/// pushed to the card first and then saved.
		/// </summary>
		private void cardsListView_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
			if (e.EditAction == DataGridEditAction.Commit) {
				e.EditingElement.GetBindingExpression(TextBox.TextProperty).UpdateSource();
				FlashcardsData.Save();
			}
		}

		/// <summary>
		/// Removing and re-adding the Filter handler makes the CollectionViewSource re-run the
		/// filter for the new pair, and the visibility is then recomputed from the new count.
		/// </summary>
		private void languageChooser_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			cvs.Filter -= new FilterEventHandler(ListViewFilter);
			cvs.Filter += new FilterEventHandler(ListViewFilter);
			SetNoCardsFrameVisibility();
		}

		/// <summary>
		/// A card shows only when both its search and translation language strings equal the
		/// selected group's; with no selection every card is hidden.
		/// </summary>
		private void ListViewFilter(object sender, FilterEventArgs e) {
			if (languageChooser.SelectedItem == null) {
				e.Accepted = false;
				return;
			}
			ULFlashcard flashcard = e.Item as ULFlashcard;
			if (flashcard == null || flashcard.ULSearchLanguageString != (languageChooser.SelectedItem as ULModuleInfoGroup).ULSearchLanguageAsString 
				|| flashcard.ULTranslationLanguageString != (languageChooser.SelectedItem as ULModuleInfoGroup).ULTranslationLanguageAsString) {
				e.Accepted = false;
			}
			else {
				e.Accepted = true;
			}
		}

		/// <summary>
		/// Rebuilds the dropdown for the new interface language with the grid and filter handlers
		/// detached, then restores the previous selection by position when there was one.
		/// </summary>
		private void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e) {
			DisableEventHandling();
			int prevSelectedLanguageChooserIndex = languageChooser.SelectedIndex;
			languageChooser.ItemsSource = null;
			PopulateLanguageMenu();
			if (prevSelectedLanguageChooserIndex != -1) {
				SelectModuleInLanguageChooser(prevSelectedLanguageChooserIndex);
			}
			EnableEventHandling();
		}

		/// <summary>
		/// Navigating away unhooks everything, clears the loaded cards and re-enables the shared
		/// search box; arriving at this page resets the search text and disables the box.
		/// </summary>
		private void MainWindow_Navigating(object sender, NavigatingCancelEventArgs e) {
			if (e.Content != this) {
				DisableEventHandling();

				((NavigationWindow)MainWindow).Navigating -= new NavigatingCancelEventHandler(MainWindow_Navigating);
				FlashcardsData.Clear();
				SearchBox.IsEnabled = true;
			}
			else {
				// Removing before adding keeps the hooks that DisableEventHandling covers from
				// being registered a second time.
				DisableEventHandling();

				SearchBox.Text = "";

				EnableEventHandling();

				SearchBox.IsEnabled = false;

				// A journal navigation brings its own content state; only a navigation without one
				// replays the constructor's state once loaded.
				if (e.TargetContentState == null) {
					this.Loaded += new RoutedEventHandler(MelleTraHomePage_Loaded);
				}
			}
		}

		/// <summary>
		/// Unhooks itself first, so each hook replays at most once, and the state is cleared after
		/// use.
		/// </summary>
		private void MelleTraHomePage_Loaded(object sender, RoutedEventArgs e) {
			this.Loaded -= new RoutedEventHandler(MelleTraHomePage_Loaded);
			if (stateForReplayingWhenDoneLoading != null) {
				stateForReplayingWhenDoneLoading.Replay(((NavigationWindow)MainWindow).NavigationService, NavigationMode.New);
                stateForReplayingWhenDoneLoading = null;
			}
		}

		/// <summary>
		/// Items is the filtered view, so the frame appears whenever the selected pair has no
		/// cards, even if other pairs do.
		/// </summary>
		public void SetNoCardsFrameVisibility() {
			if (cardsListView.Items.Count == 0) {
				play.IsEnabled = false;
				cardsListView.Visibility = Visibility.Collapsed;
				noCardsFrame.Source = new Uri(Path.Combine(AltaLor.WebHomeDirectoryPath, "ULToolFlashcards.html"));
				noCardsFrame.Visibility = Visibility.Visible;
			}
			else {
				play.IsEnabled = true;
				noCardsFrame.Visibility = Visibility.Collapsed;
				cardsListView.Visibility = Visibility.Visible;
			}
		}

		public void RefreshCultureDataProvider() {
			(Resources["CultureResourcesProvider"] as ObjectDataProvider).Refresh();
		}

		/// <summary>
		/// Walks up the visual tree starting with obj itself; returns null for a null start or when
		/// no ancestor is a T.
		/// </summary>
		private static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject {
			while (obj != null) {
				if (obj is T) {
					return obj as T;
				}
				obj = VisualTreeHelper.GetParent(obj);
			}
			return null;
		}

		/// <summary>
		/// With a row 30 high, a pointer at Y 10 gives the target's own order, and at Y 20 that
		/// order plus one. Outside any row, the target is null and the effect is None.
		/// </summary>
		private void DecideDropTarget(DragEventArgs e) {
			dragTargetItemContainer = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
			dragTargetItem = dragTargetItemContainer != null ? dragTargetItemContainer.DataContext as ULFlashcard : null;

			if (dragTargetItemContainer != null) {
				Point positionInDragTarget = e.GetPosition(dragTargetItemContainer);
				isInFirstHalf = positionInDragTarget.Y < dragTargetItemContainer.ActualHeight / 2;
				dragInsertionIndex = dragTargetItem.DisplayOrder;
				
				if (!isInFirstHalf) {
					dragInsertionIndex++;
				}
			}
			else {
				e.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Created once per drag over the list's adorner layer and then only moved, drawn 20 units
		/// below the pointer.
		/// </summary>
		private void ShowDraggedAdorner(Point currentPosition) {
			if (draggedAdorner == null) {
				AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(cardsListView);
				draggedAdorner = new CardDragAdorner(dragSourceItemContainer, cardsListView, adornerLayer);
			}

			draggedAdorner.SetPosition(currentPosition.X, currentPosition.Y + 20);
		}

		private void RemoveDraggedAdorner() {
			if (draggedAdorner != null) {
				draggedAdorner.Detach();
				draggedAdorner = null;
			}
		}

		/// <summary>
		/// Uses the half computed by the preceding DecideDropTarget call.
		/// </summary>
		private void CreateDragInsertionAdorner() {
			if (dragTargetItemContainer != null) {
				AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(dragTargetItemContainer);
				dragInsertionAdorner = new DragInsertionAdorner(isInFirstHalf, dragTargetItemContainer, adornerLayer);
			}
		}

		/// <summary>
		/// Updates the marker's half and forces a redraw on every drag-over.
		/// </summary>
		private void UpdateDragInsertionAdornerPosition() {
			if (dragInsertionAdorner != null) {
				dragInsertionAdorner.IsInFirstHalf = isInFirstHalf;
				dragInsertionAdorner.InvalidateVisual();
			}
		}

		/// <summary>
		/// Detaches the marker and clears the field so the next DragEnter builds a new one.
		/// </summary>
		private void RemoveDragInsertionAdorner() {
			if (dragInsertionAdorner != null) {
				dragInsertionAdorner.Detach();
				dragInsertionAdorner = null;
			}
		}

		/// <summary>
		/// Either axis reaching the system minimum is enough, so a purely vertical move starts a
		/// drag.
		/// </summary>
		public bool IsMovementBigEnough(Point currentMousePosition) {
			return (Math.Abs(possibleDragStart.X - currentMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance) ||
				(Math.Abs(possibleDragStart.Y - currentMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance);
		}

		/// <summary>
		/// Shifts the other cards of a group to open or close a slot; -1 for either index means
		/// none, and the moved card itself is left for the caller to set. Sorted list positions are
		/// used as display orders, so the group's orders must run 0 to n-1 without gaps. Removing 2
		/// from five cards turns 3 and 4 into 2 and 3; inserting at 1 turns 1 to 4 into 2 to 5.
		/// </summary>
		public void ReorderGroup(int insertionIndex, int removalIndex, string groupName) {
			List<ULFlashcard> groupCardsCopy = FlashcardsData.GetGroup(groupName);
			groupCardsCopy.Sort(compareCardsByDisplayOrder);
			if (insertionIndex == -1) {
				for (int i = removalIndex + 1; i < groupCardsCopy.Count; i++) {
					groupCardsCopy[i].DisplayOrder -= 1;
				}
			}
			else if (removalIndex == -1) {
				for (int i = insertionIndex; i < groupCardsCopy.Count; i++) {
					groupCardsCopy[i].DisplayOrder += 1;
				}
			}
			else if (insertionIndex < removalIndex) {
				for (int i = insertionIndex; i < removalIndex; i++) {
					groupCardsCopy[i].DisplayOrder += 1;
				}
			}
			else if (insertionIndex > removalIndex && removalIndex + 1 < groupCardsCopy.Count()) {
				for (int i = removalIndex + 1; i < insertionIndex; i++) {
					groupCardsCopy[i].DisplayOrder -= 1;
				}
			}
		}

		/// <summary>
		/// Orders cards by ascending DisplayOrder for the sort in ReorderGroup; a null card throws.
		/// </summary>
		private static int compareCardsByDisplayOrder(ULFlashcard x, ULFlashcard y) {
			if (x == null || y == null) {
				throw new Exception("At least one of the cards being compared is null");
			}
			if (x.DisplayOrder < y.DisplayOrder) {
				return -1;
			}
			else if (x.DisplayOrder > y.DisplayOrder) {
				return 1;
			}
			else {
				return 0;
			}
		}

		/// <summary>
		/// Setting the index raises SelectionChanged, which re-filters the grid.
		/// </summary>
		public void SelectModuleInLanguageChooser(int index) {
			languageChooser.SelectedIndex = index;
		}

		/// <summary>
		/// Selects the first group whose modules contain the module; with no match the selection is
		/// left as it was.
		/// </summary>
		public void SelectLanguageChooserFromModule(ULModuleInfo module) {
			for (int i = 0; i < languageChooser.Items.Count; i++) {
				ULModuleInfoGroup modulesGroupForLanguagePair = languageChooser.Items[i] as ULModuleInfoGroup;
				if (modulesGroupForLanguagePair.Modules.Contains(module)) {
					languageChooser.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Cycles forward and wraps: with three groups, index 2 goes to 0, and so does no selection
		/// (-1) when the list has one group.
		/// </summary>
		public void SelectNextModuleInLanguageChooser() {
			if (languageChooser.SelectedIndex < languageChooser.Items.Count - 1) {
				languageChooser.SelectedIndex += 1;
			}
			else {
				languageChooser.SelectedIndex = 0;
			}
		}

		#region IProvideCustomContentState Members

		/// <summary>
		/// The journal keeps only the dropdown index, so restoring it selects the group at that
		/// position.
		/// </summary>
		public CustomContentState GetContentState() {
			return new MelleTraState(languageChooser.SelectedIndex);
		}

		#endregion
	}
}

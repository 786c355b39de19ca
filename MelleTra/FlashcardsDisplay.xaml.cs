/*
 * Shows a full-window flashcard viewer over the window's "cvs" collection view. The view is
 * filtered to one module group, and to one card group unless all groups are chosen. It is sorted
 * either by a shuffle comparer or by group and display order. Cards appear in an ElementFlow found
 * in the items control's visual tree once the window has loaded. Arrow clicks and an optional
 * auto-advance timer call next() and previous(), which flip a card before moving the selection, so
 * each card takes two steps: front, then back. A five-second timer hides the control popups, and
 * mouse movement reopens them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MelleTra.CoverFlowAnimations;

namespace MelleTra
{
    /// <summary>
    /// Interaction logic for FlashcardsDisplay.xaml
    /// </summary>
    public partial class FlashcardsDisplay : Window
    {
        /// <summary>
        /// Hides the floating control popups after five seconds; mouse movement and arrow clicks
        /// start it again.
        /// </summary>
        DispatcherTimer controlsTimer;
        DoubleAnimation fadeControlsAnimation;
        /// <summary>
        /// Shared by both checkbox handlers, which set To before each BeginAnimation; with no From
        /// set, each animation starts from the property's current value.
        /// </summary>
        DoubleAnimation slideCardsAnimation;
        DoubleAnimation zoomCardAnimation;
        /// <summary>
        /// Null until FlashcardsDisplay_Loaded runs, so every handler that uses it depends on the
        /// window having loaded.
        /// </summary>
        ElementFlow _elementFlow;
        string moduleGroupName;
        string groupToDisplayName;
        /// <summary>
        /// When true, groupToDisplayName stays null and cvs_Filter ignores each card's Group.
        /// </summary>
        bool displayAllGroups;
        bool shuffle;
        /// <summary>
        /// Null when auto-advance is disabled, which is why every use checks it for null first.
        /// </summary>
        DispatcherTimer autoAdvanceTimer;

        /// <summary>
        /// Name of the card property used as the front; the constructor sets it to "Side1" or
        /// "Side2", and BackProperty holds the other one.
        /// </summary>
        public string FrontProperty { get; set; }

        public string BackProperty { get; set; }

        CollectionViewSource cvs;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="shuffle">Should cards be displayed in somwhat random order</param>
        /// <param name="autoAdvanceTime">How long should cards stay before advancing (-1 if auto-advance is disabled)</param>
        /// <param name="moduleGroupName">Set the modules group that should be used for cards, as read from module.xml (ie "/ul:vocab/")</param>
        /// <param name="groupToDisplayName">The group of flashcards to display, if no group is specified use ""</param>
        /// <param name="frontSide">Which side (1 or 2) should be the front of the card</param>
        public FlashcardsDisplay(bool shuffle, int autoAdvanceTime, string moduleGroupName, string groupToDisplayName, int frontSide)
        {
            this.moduleGroupName = moduleGroupName;
            // Any frontSide other than 2, whether 1 or some other value, leaves Side1 as the
            // front.
            FrontProperty = "Side1";
            BackProperty = "Side2";
            if (frontSide == 2)
            {
                FrontProperty = "Side2";
                BackProperty = "Side1";
            }

            // The choice is compared with the localized "all groups" label, so the caller must
            // pass that resource string exactly to turn off group filtering.
            if (groupToDisplayName == Properties.Resources.DisplayAllGroupsLabel)
            {
                displayAllGroups = true;
            }
            else
            {
                this.groupToDisplayName = groupToDisplayName;
                displayAllGroups = false;
            }
            this.shuffle = shuffle;

            // Only -1 turns auto-advance off. Any other value makes next() run every
            // autoAdvanceTime seconds; with 5, a card's front and back each stay for 5 seconds.
            if (autoAdvanceTime != -1)
            {
                autoAdvanceTimer = new DispatcherTimer();
                autoAdvanceTimer.Interval = TimeSpan.FromSeconds(autoAdvanceTime);
                autoAdvanceTimer.Tick += autoAdvanceTimer_Tick;
                autoAdvanceTimer.Start();
            }

            // Must run before the named elements and the "cvs" resource are used further down and
            // in EnableEventHandling.
            InitializeComponent();

            Loaded += FlashcardsDisplay_Loaded;

            // Fades the popups from fully opaque to transparent over one second when controlsTimer
            // fires.
            fadeControlsAnimation = new DoubleAnimation();
            fadeControlsAnimation.Duration = TimeSpan.Parse("0:0:1");
            fadeControlsAnimation.From = 1;
            fadeControlsAnimation.To = 0;

            slideCardsAnimation = new DoubleAnimation();
            slideCardsAnimation.Duration = TimeSpan.Parse("0:0:0.3");

            zoomCardAnimation = new DoubleAnimation();
            zoomCardAnimation.Duration = TimeSpan.Parse("0:0:0.3");

            controlsTimer = new DispatcherTimer();
            controlsTimer.Interval = TimeSpan.FromSeconds(5);
            controlsTimer.Tick += ControlsTimer_Tick;
            controlsTimer.Start();

            ToolCultureResources.UpdateToolsCulture(this);

            // Shuffling sets a custom comparer on the view instead of sort descriptions. Otherwise
            // cards are sorted by Group first when all groups are shown, which keeps each group
            // together, and then by DisplayOrder.
            cvs = this.FindResource("cvs") as CollectionViewSource;
            if (shuffle)
            {
                // The cast expects the view to be a ListCollectionView, the view type that offers
                // CustomSort.
                var collectionView = (ListCollectionView)cvs.View;
                collectionView.CustomSort = new ShuffleSortCards();
            }
            else
            {
                if (displayAllGroups)
                {
                    SortDescription sdGroup = new SortDescription("Group", ListSortDirection.Ascending);
                    cvs.SortDescriptions.Add(sdGroup);
                }
                SortDescription sdOrder = new SortDescription("DisplayOrder", ListSortDirection.Ascending);
                cvs.SortDescriptions.Add(sdOrder);
            }

            // Runs after cvs is assigned, because it subscribes cvs.Filter.
            EnableEventHandling();

            Closing += FlashcardsDisplay_Closing;
        }

        /// <summary>
        /// Unhooks and stops both timers so that no tick can call next() or touch the popups once
        /// the window is closing.
        /// </summary>
        void FlashcardsDisplay_Closing(object sender, CancelEventArgs e)
        {
            if (autoAdvanceTimer != null)
            {
                autoAdvanceTimer.Tick -= autoAdvanceTimer_Tick;
                autoAdvanceTimer.Stop();
            }
            controlsTimer.Tick -= ControlsTimer_Tick;
            controlsTimer.Stop();
        }

        #region Set up methods

        void FlashcardsDisplay_Loaded(object sender, RoutedEventArgs e)
        {

            // Follows the first-child chain down from the items control until it reaches the
            // ElementFlow. The template must place it on that chain, because GetChild throws once
            // it reaches an element with no children.
            DependencyObject child = VisualTreeHelper.GetChild(_itemsControl, 0);
            while (!(child is ElementFlow))
            {
                child = VisualTreeHelper.GetChild(child, 0);
            }
            _elementFlow = child as ElementFlow;

            // The handlers are subscribed after the first card is selected, so this initial
            // selection is not seen by _elementFlow_SelectedIndexChanged.
            _elementFlow.SelectedIndex = 0;
            _elementFlow.CurrentView = new CoverFlow();

            _elementFlow.Focus();
            _elementFlow.SelectedIndexChanged += _elementFlow_SelectedIndexChanged;
            _elementFlow.SelectedCardFrontChanged += _elementFlow_SelectedCardFrontChanged;
        }

        private void EnableEventHandling()
        {
            this.KeyDown += FlashcardsDisplay_KeyDown;
            leftArrow.Click += leftArrow_Click;
            rightArrow.Click += rightArrow_Click;
            CloseButton.Click += CloseButton_Click;
            PreviewMouseMove += FlashcardsDisplay_PreviewMouseMove;
            showMultipleCheckbox.Unchecked += showMultipleCheckbox_Unchecked;
            showMultipleCheckbox.Checked += showMultipleCheckbox_Checked;
            cvs.Filter += cvs_Filter;
            Closed += FlashcardsDisplay_Closed;
        }

        /// <summary>
        /// Clears the bindings to the card collection when the window is closed
        /// and gives the focus back to the owner window.
        /// </summary>
        private void FlashcardsDisplay_Closed(object sender, EventArgs e)
        {
            // Expects Owner to have been set by whoever opened the window.
            BindingOperations.ClearBinding(_itemsControl, ItemsControl.ItemsSourceProperty);

            BindingOperations.ClearBinding(this.FindResource("cvs") as DependencyObject, System.Windows.Data.CollectionViewSource.SourceProperty);
            
            Owner.Activate();
        }

        /// <summary>
        /// removes cards that aren't in the group we want to display
        /// </summary>
        void cvs_Filter(object sender, FilterEventArgs e)
        {
            // Accepts an item only if it is a ULFlashcard whose ModuleGroupDisplayName equals
            // moduleGroupName exactly and, unless all groups are shown, whose Group equals
            // groupToDisplayName. For example, with group "A" chosen, a card from the same module
            // but in group "B" is rejected.
            ULFlashcard flashcard = e.Item as ULFlashcard;
            if (flashcard != null)
            {
                if (flashcard.ModuleGroupDisplayName != moduleGroupName)
                {
                    e.Accepted = false;
                    return;
                }
                else if (!displayAllGroups && flashcard.Group != groupToDisplayName)
                {
                    e.Accepted = false;
                    return;
                }
            }
            else
            {
                e.Accepted = false;
                return;
            }
            e.Accepted = true;
        }
        #endregion Set up methods

        #region Event Handlers
        /// <summary>
        /// Each flip makes sure the auto-advance timer is running and refreshes the arrows, since
        /// which side is showing decides whether an arrow is disabled.
        /// </summary>
        void _elementFlow_SelectedCardFrontChanged(object sender, EventArgs e)
        {
            if (autoAdvanceTimer != null)
            {
                autoAdvanceTimer.Start();
            }
            UpdateArrowButtons();
        }

        /// <summary>
        /// One tick takes one next() step: a flip when the front shows, or a flip plus a move to
        /// the next card when the back shows.
        /// </summary>
        void autoAdvanceTimer_Tick(object sender, EventArgs e)
        {
            next();
            // next() stops the timer when it closes the window at the last card.
            if (autoAdvanceTimer.IsEnabled)
            {
                autoAdvanceTimer.Start();
            }
        }

        void _elementFlow_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (autoAdvanceTimer != null)
            {
                autoAdvanceTimer.Start();
            }
            UpdateArrowButtons();
        }

        void showMultipleCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Single-card mode widens the front gap to 6 and the popout distance to 4.5. Checked
            // mode uses 1.5 and 3 instead, so neighbouring cards come closer.
            slideCardsAnimation.To = 6;
            _elementFlow.BeginAnimation(ElementFlow.FrontItemGapProperty, slideCardsAnimation);

            zoomCardAnimation.To = 4.5;
            _elementFlow.BeginAnimation(ElementFlow.PopoutDistanceProperty, zoomCardAnimation);
            // Focus goes back to the ElementFlow so keyboard input keeps going to the cards after
            // the checkbox is clicked.
            _elementFlow.Focus();
        }

        void showMultipleCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            slideCardsAnimation.To = 1.5;
            _elementFlow.BeginAnimation(ElementFlow.FrontItemGapProperty, slideCardsAnimation);

            zoomCardAnimation.To = 3;
            _elementFlow.BeginAnimation(ElementFlow.PopoutDistanceProperty, zoomCardAnimation);
            _elementFlow.Focus();
        }

        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops auto-advance before closing, the same as the Escape key does.
            if (autoAdvanceTimer != null)
            {
                autoAdvanceTimer.Stop();
            }
            Close();
        }

        void rightArrow_Click(object sender, RoutedEventArgs e)
        {
            next();
            // Restarting controlsTimer keeps the popups visible for a while after a click.
            controlsTimer.Start();
            if (autoAdvanceTimer != null)
            {
                autoAdvanceTimer.Start();
            }
            _elementFlow.Focus();
        }

        void leftArrow_Click(object sender, RoutedEventArgs e)
        {
            previous();
            controlsTimer.Start();
            if (autoAdvanceTimer != null)
            {
                autoAdvanceTimer.Start();
            }
            _elementFlow.Focus();
        }

        void FlashcardsDisplay_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse movement reopens both popups and starts the five-second hide countdown
            // again.
            cardControls.IsOpen = true;
            multipleCardControls.IsOpen = true;
            controlsTimer.Start();
        }

        void ControlsTimer_Tick(object sender, EventArgs e)
        {
            cardControls.BeginAnimation(Popup.OpacityProperty, fadeControlsAnimation);
            multipleCardControls.BeginAnimation(Popup.OpacityProperty, fadeControlsAnimation);

            cardControls.IsOpen = false;
            multipleCardControls.IsOpen = false;
        }


        void FlashcardsDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is the only key handled here; every other key passes through unhandled.
            if (e.Key == Key.Escape)
            {
                if (autoAdvanceTimer != null)
                {
                    autoAdvanceTimer.Stop();
                }
                Close();
                e.Handled = true;
            }
        }

        #endregion Event Handlers

        #region Control Helper Methods

        private void UpdateArrowButtons()
        {
            // Right is disabled only on the last card with its back showing. For example, with
            // three cards, index 2 with the back showing disables it. Left is disabled only on the
            // first card with its front showing.
            if (_elementFlow.SelectedIndex == _itemsControl.Items.Count - 1
                && !_elementFlow.IsSelectedCardFrontForward)
            {
                rightArrow.IsEnabled = false;
            }
            else
            {
                rightArrow.IsEnabled = true;
            }

            if (_elementFlow.SelectedIndex == 0 && _elementFlow.IsSelectedCardFrontForward)
            {
                leftArrow.IsEnabled = false;
            }
            else
            {
                leftArrow.IsEnabled = true;
            }
        }

        void previous()
        {
            // decrement index selected only if front of card is selected
            if (_elementFlow.IsSelectedCardFrontForward)
            {
                if (_elementFlow.SelectedIndex != 0)
                {
                    _elementFlow.SelectedIndex--;
                }
                _elementFlow.MovingLeftBeforeCardRealized = true;
                _elementFlow.FlipCard();
                _elementFlow.MovingLeftBeforeCardRealized = false;
                // The front-forward flag is kept in step by hand after every flip.
                _elementFlow.IsSelectedCardFrontForward = false;
            }
            else 
            {
                // if on back
                _elementFlow.FlipCard();
                _elementFlow.IsSelectedCardFrontForward = true;
            }
        }

        void next()
        {
            // flip if front
            if (_elementFlow.IsSelectedCardFrontForward)
            {
                // From the front, a card is only flipped and the selection stays where it is.
                _elementFlow.FlipCard();
                _elementFlow.IsSelectedCardFrontForward = false;
            }
            else
            {
                // if flashcard isn't last increment and flip
                if (_elementFlow.SelectedIndex != _itemsControl.Items.Count - 1)
                {
                    // Flipping before moving the selection means the next card arrives with its
                    // front forward.
                    _elementFlow.FlipCard();
                    _elementFlow.IsSelectedCardFrontForward = true;
                    _elementFlow.SelectedIndex++;
                }
                else
                {
                    // On the back of the last card, the window closes only in auto-advance mode; a
                    // manual next() does nothing there, and the right arrow is disabled in that
                    // state.
                    if (autoAdvanceTimer != null)
                    {
                        autoAdvanceTimer.Stop();
                        Close();
                    }
                }
            }
        }
        #endregion Control Helper Methods

        /// <summary>
        /// Asks the "CultureResourcesProvider" ObjectDataProvider to query its object again, so
        /// bindings that use it are updated.
        /// </summary>
        public void RefreshCultureDataProvider()
        {
            (this.Resources["CultureResourcesProvider"] as ObjectDataProvider).Refresh();
        }
    }
}

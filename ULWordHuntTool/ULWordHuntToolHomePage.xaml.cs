/*
 * Hosts a dictionary search page: a combo box of installed dictionary modules, a search text box
 * taken from the main window's resources, and a WebBrowser that shows a local HTML page, which
 * renders results and holds the search option checkboxes. A search reads the UI into a
 * ULWordHuntToolState and runs on a single BackgroundWorker. Partial results reach the page
 * through InvokeScript, and a search requested while another is running cancels it and restarts
 * from the UI afterwards. Keyboard shortcuts and event handlers are attached to the main window
 * only between EnableEventHandling and DisableEventHandling, and programmatic UI changes are
 * wrapped in that pair so they do not set off searches or page reloads. Each finished search state
 * is pushed into the navigation journal, so Back and Forward step through earlier searches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.IO;
using System.ComponentModel;
using DALNETRA;

using raltetia;
using raltetia.Tools;

using ULWordHuntTool.Properties;

namespace ULWordHuntTool
{
    public partial class ULWordHuntToolHomePage : Page, IProvideCustomContentState
    {
        /// <summary>
        /// Template part of languageChooser, looked up by name in OnApplyTemplate; stays null if
        /// the template has no ToggleButton by that name.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton toggle;
        protected TextBox searchBox;
        /// <summary>
        /// Filled lazily by the MainWindow property. The SearchBox getter reads this field directly
        /// rather than the property, so MainWindow must be read once before SearchBox is first
        /// used. The constructor does this through UpdateStatusBar and the Navigating subscription,
        /// both of which run before EnableEventHandling.
        /// </summary>
        protected raltetia.MainForm mainWindow;
        /// <summary>
        /// Set as the browser's ObjectForScripting in the constructor, so the page's scripts can
        /// call into it; it raises the word-click and checkbox-change events handled below.
        /// </summary>
        protected ULWordHuntToolJSResponder jsResponder = new ULWordHuntToolJSResponder();

        /// <summary>
        /// Cleared when each browser navigation starts and set again in webBrowser_LoadCompleted.
        /// While it is false, CreateStateFromUI returns null, because the option checkboxes can't
        /// be read.
        /// </summary>
        bool webBrowserIsLoaded = false;
        /// <summary>
        /// Last values read from the page's checkboxes by GetSearchPreferencesFromWebUI; they are
        /// copied into every state built by CreateStateFromUI.
        /// </summary>
        bool? wholeWordsOnly;
        bool? ignoreAccents;
        bool? ignoreCapitalization;

        public TextBox SearchBox
        {
            get
            {
                if (searchBox == null)
                {
                    // The text box is a resource of the main window rather than an element of this
                    // page; the cast gives null if the resource is not a TextBox.
                    searchBox = mainWindow.FindResource("searchBox") as TextBox;
                }
                return searchBox;
            }
        }
        public MainForm MainWindow
        {
            get
            {
                if (mainWindow == null)
                {
                    // Cached after the first non-null read, so later calls return the same window
                    // even if Application.Current.MainWindow changes.
                    mainWindow = Application.Current.MainWindow as MainForm;
                }
                return mainWindow;
            }
        }
        public String HomePageFileName
        {
            get
            {

                // The flag is written in languageChooser_SelectionChanged, so the page that gets
                // loaded follows the last dictionary chosen; NavigateToWebHome compares this name
                // to choose the chrome colours.
                if (AltaLor.KlingonIsLastUsedWordHuntDictionary)
                {
                    return "ULToolPowerSearchKlingon.html";
                }
                else
                {
                    return "ULToolPowerSearch.html";
                }

            }
        }
        public String HomePageFullPath
        {
            get
            {
                return Path.Combine(AltaLor.WebHomeDirectoryPath, HomePageFileName);
            }
        }

        /// <summary>
        /// The commands are static and shared, but each page builds its own input and command
        /// bindings. They are attached to the main window, not the page, so the shortcuts work
        /// wherever focus is in the window.
        /// </summary>
        public static RoutedCommand changeDictionaryRoutedCommand = new RoutedCommand();
        public static RoutedCommand SwapLanguagesRoutedCommand = new RoutedCommand();
        public static RoutedCommand webBrowserFocusRoutedCommand = new RoutedCommand();
        public static RoutedCommand increaseFontSizeRoutedCommand = new RoutedCommand();
        public static RoutedCommand decreaseFontSizeRoutedCommand = new RoutedCommand();
        protected InputBinding changeDictionaryInputBinding;
        protected CommandBinding changeDictionaryCommandBinding;
        protected InputBinding swapLangInputBinding;
        protected CommandBinding swapLangCommandBinding;
        protected InputBinding webBrowserFocusInputBinding;
        protected CommandBinding webBrowserFocusCommandBinding;
        protected InputBinding increaseFontSizeInputBinding;
        protected CommandBinding increaseFontSizeCommandBinding;
        protected InputBinding decreaseFontSizeInputBinding;
        protected CommandBinding decreaseFontSizeCommandBinding;
        /// <summary>
        /// Null until the user changes the size; after that it holds whatever the page's
        /// getFontSize script reports, and each captured state carries it.
        /// </summary>
        private int? fontSize = null;

        /// <summary>
        /// State handed to the constructor. It is replayed once, after the first page load
        /// completes, because the checkboxes and result area do not exist before then. It is then
        /// set to null.
        /// </summary>
        private ULWordHuntToolState stateForReplayingWhenDoneLoading;
        /// <summary>
        /// State of the search most recently started. Before the next search starts it becomes a
        /// back entry, and GetContentState returns it when WPF journals this page.
        /// </summary>
        protected ULWordHuntToolState stateAtLastSearch;
        /// <summary>
        /// Set when a search is requested while the worker is still busy;
        /// searchWorker_RunWorkerCompleted then starts a fresh search from the current UI instead
        /// of reporting the cancelled one. It is cleared when the user leaves this tool, so a
        /// cancellation there does not start a new search.
        /// </summary>
        private Boolean startNewSearchOnNextWorkerCancel = false;
        /// <summary>
        /// One worker for the page, so at most one search runs at a time; IsBusy decides between
        /// starting and postponing in DoSearchAndDrawResults.
        /// </summary>
        BackgroundWorker searchWorker;

        /// <summary>
        /// Runs the parameterless constructor first, then keeps the state to be replayed in
        /// webBrowser_LoadCompleted.
        /// </summary>
        public ULWordHuntToolHomePage(ULWordHuntToolState state)
            : this()
        {
            stateForReplayingWhenDoneLoading = state;
        }

        public ULWordHuntToolHomePage()
        {
            // PopulateLanguageMenu runs before EnableEventHandling, so selecting the first module
            // here does not reach languageChooser_SelectionChanged and does not start a page load.
            InitializeComponent();
            PopulateLanguageMenu();
            UpdateStatusBar();
            // Shortcuts: Ctrl+M selects the next dictionary, Ctrl+L swaps the search direction,
            // Ctrl+H reloads the page and focuses the browser, and Ctrl with plus or minus changes
            // the font size. The bindings only take effect once EnableEventHandling adds them to
            // the main window.
            changeDictionaryInputBinding = new InputBinding(changeDictionaryRoutedCommand, new KeyGesture(Key.M, ModifierKeys.Control));
            changeDictionaryCommandBinding = new CommandBinding(changeDictionaryRoutedCommand);
            changeDictionaryCommandBinding.Executed += new ExecutedRoutedEventHandler(changeDictionaryCommandBinding_Executed);
            swapLangInputBinding = new InputBinding(SwapLanguagesRoutedCommand, new KeyGesture(Key.L, ModifierKeys.Control));
            swapLangCommandBinding = new CommandBinding(SwapLanguagesRoutedCommand);
            swapLangCommandBinding.Executed += new ExecutedRoutedEventHandler(SwapLanguagesRoutedCommand_Executed);
            swapLanguagesButton.Command = SwapLanguagesRoutedCommand;

            webBrowserFocusInputBinding = new InputBinding( webBrowserFocusRoutedCommand, new KeyGesture( Key.H, ModifierKeys.Control ) );
            webBrowserFocusCommandBinding = new CommandBinding( webBrowserFocusRoutedCommand );
            webBrowserFocusCommandBinding.Executed += new ExecutedRoutedEventHandler(webBrowserFocusCommandBinding_Executed);

            increaseFontSizeInputBinding = new InputBinding(increaseFontSizeRoutedCommand, new KeyGesture(Key.OemPlus, ModifierKeys.Control));
            increaseFontSizeCommandBinding = new CommandBinding(increaseFontSizeRoutedCommand);
            increaseFontSizeCommandBinding.Executed += new ExecutedRoutedEventHandler(increaseFontSizeCommandBinding_Executed);
            decreaseFontSizeInputBinding = new InputBinding(decreaseFontSizeRoutedCommand, new KeyGesture(Key.OemMinus, ModifierKeys.Control));
            decreaseFontSizeCommandBinding = new CommandBinding(decreaseFontSizeRoutedCommand);
            decreaseFontSizeCommandBinding.Executed += new ExecutedRoutedEventHandler(decreaseFontSizeCommandBinding_Executed);
            increaseFontButton.Command = increaseFontSizeRoutedCommand;
            decreaseFontButton.Command = decreaseFontSizeRoutedCommand;

            // Progress reports carry incremental results to the page, and cancellation lets a
            // newer search replace a running one.
            searchWorker = new BackgroundWorker();
            searchWorker.WorkerReportsProgress = true;
            searchWorker.WorkerSupportsCancellation = true;
            searchWorker.DoWork += new DoWorkEventHandler(searchWorker_DoWork);
            searchWorker.ProgressChanged += new ProgressChangedEventHandler(searchWorker_ProgressChanged);
            searchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(searchWorker_RunWorkerCompleted);
            webBrowser.ObjectForScripting = jsResponder;

            // Subscribed here rather than in EnableEventHandling, so it stays attached while the
            // other handlers are switched off and on; MainWindow_Navigating removes it when the
            // user leaves the tool.
            MainWindow.Navigating += new NavigatingCancelEventHandler(MainWindow_Navigating);

            ToolCultureResources.UpdateToolsCulture(this);

            EnableEventHandling();

            // With no modules installed, nothing is selected and the swap button stays off.
            if (languageChooser.SelectedItem != null && (languageChooser.SelectedItem as ULModuleInfo).IsReversible)
            {
                swapLanguagesButton.IsEnabled = true;
            }
            else
            {
                swapLanguagesButton.IsEnabled = false;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            toggle = languageChooser.Template.FindName("PART_toggleButton", languageChooser) as System.Windows.Controls.Primitives.ToggleButton;
        }

        protected void PopulateLanguageMenu()
        {
            // Bound both through a Binding and a direct ItemsSource assignment; with no modules
            // the list is empty, nothing is selected, and the null checks elsewhere apply.
            ObservableCollection<ULModuleInfo> modules = ULModuleInfo.ModuleInfosForDisplay(true,true);

            Binding productBinding = new Binding();
            productBinding.Source = modules;
            languageChooser.SetBinding(ComboBox.ItemsSourceProperty,productBinding);
            languageChooser.ItemsSource = ULModuleInfo.ModuleInfosForDisplay(true,true);
            if (languageChooser.Items.Count > 0)
            {
                languageChooser.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Must be balanced with DisableEventHandling. Removal works because delegates built from
        /// the same method and target compare equal, but two Enable calls in a row would subscribe
        /// every handler twice. Callers wrap programmatic changes, such as setting the search text,
        /// repopulating the list or swapping direction, in Disable and Enable so those changes
        /// trigger no search or reload.
        /// </summary>
        public void EnableEventHandling()
        {
            SearchBox.KeyUp += new KeyEventHandler(SearchBox_KeyUp);
            languageChooser.SelectionChanged += new SelectionChangedEventHandler(languageChooser_SelectionChanged);
            webBrowser.Navigating += new NavigatingCancelEventHandler(webBrowser_Navigating);
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange += new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
            jsResponder.UserClickedAWord += new UserClickedAWordHandler(jsResponder_UserClickedAWord);
            jsResponder.SearchPrefsCheckboxChanged += new SearchPrefsCheckboxChangedHandler(jsResponder_CheckboxChanged);
            MainWindow.InputBindings.Add(changeDictionaryInputBinding);
            MainWindow.CommandBindings.Add(changeDictionaryCommandBinding);
            MainWindow.InputBindings.Add(swapLangInputBinding);
            MainWindow.CommandBindings.Add(swapLangCommandBinding);
            MainWindow.InputBindings.Add(webBrowserFocusInputBinding);
            MainWindow.CommandBindings.Add(webBrowserFocusCommandBinding);
            MainWindow.InputBindings.Add(increaseFontSizeInputBinding);
            MainWindow.CommandBindings.Add(increaseFontSizeCommandBinding);
            MainWindow.InputBindings.Add(decreaseFontSizeInputBinding);
            MainWindow.CommandBindings.Add(decreaseFontSizeCommandBinding);
        }

        /// <summary>
        /// Mirror of EnableEventHandling; it is also called when the user navigates to another
        /// tool, so this page's shortcuts stop acting on the main window.
        /// </summary>
        public void DisableEventHandling()
        {
            SearchBox.KeyUp -= new KeyEventHandler(SearchBox_KeyUp);
            languageChooser.SelectionChanged -= new SelectionChangedEventHandler(languageChooser_SelectionChanged);
            webBrowser.Navigating -= new NavigatingCancelEventHandler(webBrowser_Navigating);
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange -= new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
            jsResponder.UserClickedAWord -= new UserClickedAWordHandler(jsResponder_UserClickedAWord);
            jsResponder.SearchPrefsCheckboxChanged -= new SearchPrefsCheckboxChangedHandler(jsResponder_CheckboxChanged);
            MainWindow.InputBindings.Remove(changeDictionaryInputBinding);
            MainWindow.CommandBindings.Remove(changeDictionaryCommandBinding);
            MainWindow.InputBindings.Remove(swapLangInputBinding);
            MainWindow.CommandBindings.Remove(swapLangCommandBinding);
            MainWindow.InputBindings.Remove(webBrowserFocusInputBinding);
            MainWindow.CommandBindings.Remove(webBrowserFocusCommandBinding);
            MainWindow.InputBindings.Remove(increaseFontSizeInputBinding);
            MainWindow.CommandBindings.Remove(increaseFontSizeCommandBinding);
            MainWindow.InputBindings.Remove(decreaseFontSizeInputBinding);
            MainWindow.CommandBindings.Remove(decreaseFontSizeCommandBinding);
        }

        void increaseFontSizeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The page script owns the font size. The value is read back right away so that
            // fontSize, and therefore the next captured state, matches what is shown.
            webBrowser.InvokeScript("increaseFontSize");
            fontSize = (int) webBrowser.InvokeScript("getFontSize");
        }

        void decreaseFontSizeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            webBrowser.InvokeScript("decreaseFontSize");
            fontSize = (int) webBrowser.InvokeScript("getFontSize");
        }

        void webBrowserFocusCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only acts once a document exists. It reloads the home page, and a one-shot
            // LoadCompleted handler then reruns the search and moves keyboard focus into the
            // browser.
            if (webBrowser.Document != null)
            {
                webBrowser.LoadCompleted += new LoadCompletedEventHandler( webBrowserFocus_LoadCompleted ) ;
                NavigateToWebHome();
            }
        }

        void webBrowserFocus_LoadCompleted( object sender, NavigationEventArgs e )
        {
            // Detaches itself first, so later page loads from other causes do not rerun the search
            // or steal focus.
            webBrowser.LoadCompleted -= new LoadCompletedEventHandler( webBrowserFocus_LoadCompleted ) ;

            // state in the searchbox and repeat the search that was in progress
            ULWordHuntToolState state = CreateStateFromUI();
            DoSearchAndDrawResults(state);
            // TabInto works as expected!
            // Of the overloaded methods of webBrowser, Focus doesn't do anything,
            // and the one without arguments is deprecated
            (webBrowser as IKeyboardInputSink).TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }

        void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Any navigation, including the reloads started by this page, marks the DOM as
            // unavailable until webBrowser_LoadCompleted runs.
            webBrowserIsLoaded = false;
        }

        public void SwapLanguagesRoutedCommand_Executed(object sender, ExecutedRoutedEventArgs e )
        {
            ChangeSearchDirection();
        }
        
        public void changeDictionaryCommandBinding_Executed(object sender,ExecutedRoutedEventArgs e)
        {
            SelectNextModuleInLanguageChooser();
        }
        
        void EventCoordinatior_InterfaceLanguageDidChange(object sender,InterfaceLangaugeChangedEventArgs e)
        {
            // Handlers are switched off so clearing and refilling the list, and reselecting the
            // old module, do not reload the page or start a search. The list is rebuilt so the
            // entries pick up the new interface language.
            DisableEventHandling();
            ULModuleInfo oldModuleInfo = languageChooser.SelectedItem as ULModuleInfo;
            languageChooser.ItemsSource = null;
            PopulateLanguageMenu();
            if (oldModuleInfo != null)
            {
                SelectModuleInLanguageChooser(oldModuleInfo);
            }

            UpdateStatusBar();
            EnableEventHandling();
        }

        void jsResponder_UserClickedAWord(object sender, UserClickedAWordArgs e)
        {
            // The text is set with handlers off, so no handler reacts to the programmatic change.
            DisableEventHandling();
            SearchBox.Text = e.Word;
            EnableEventHandling();

            ULWordHuntToolState state = CreateStateFromUI();

            // For a single click on a word, search for the word and flip the direction
            // if necessary
            if (e.CssClass == "dW" && state.Module.IsReversible)
            {
                state.Module = state.Module.CreateReversedModule();    // Just for threaded search purposes
                DisableEventHandling();
                ChangeSearchDirection();    // changes the UI element
                EnableEventHandling();
            }

            DoSearchAndDrawResults(state);
            FocusAndSelectAllOnSearchBox();
        }

        void jsResponder_UserRightClicked(object sender, UserRightClickedArgs e)
        {
        }

        void jsResponder_CheckboxChanged(object sender, EventArgs e)
        {
            // Runs a new search on the current text with the changed options; CreateStateFromUI
            // reads the checkboxes again as well.
            GetSearchPreferencesFromWebUI();
            ULWordHuntToolState state = CreateStateFromUI() ;
            DoSearchAndDrawResults(state);
        }

        void MainWindow_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Another tool's page is the target. Clearing the postponed-search flag before
            // cancelling keeps searchWorker_RunWorkerCompleted from starting another search after
            // the user has left.
            if (e.Content != this)
            {
                // A different tool is being selected
                DisableEventHandling();
                startNewSearchOnNextWorkerCancel = false;
                if (searchWorker.IsBusy)
                {
                    searchWorker.CancelAsync();
                }

                //  Has to be turned off, or ULWordHuntTool won't get garbage collected.
                MainWindow.Navigating -= new NavigatingCancelEventHandler( MainWindow_Navigating ) ;

                return;
            }
            // webBrowser_LoadCompleted is what marks the DOM as loaded and replays the constructor
            // state; once attached it stays on for every later page load.
            if (e.TargetContentState == null)
            {
                // The state belonging to this tool has finished being restored
                webBrowser.LoadCompleted += new LoadCompletedEventHandler(webBrowser_LoadCompleted);
            }
        }

        void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search; typing alone does not search.
            if ( e.Key == Key.Return )
            {
                ULWordHuntToolState state = CreateStateFromUI() ;
                DoSearchAndDrawResults(state);
            }

        }

        void languageChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The search cannot rerun until the new page has loaded, so a one-shot LoadCompleted
            // handler does it. A module counts as Klingon if either its search or translation
            // language is Klingon, and that picks ULToolPowerSearchKlingon.html for the reload.
            // The code assumes a module is selected here.
            webBrowser.LoadCompleted += new LoadCompletedEventHandler(webBrowser_ChangeLanguageLoadCompleted);

            if ((languageChooser.SelectedItem as ULModuleInfo).SearchLanguage == DALNETRALanguage.kULKlingon ||
                (languageChooser.SelectedItem as ULModuleInfo).TranslationLanguage == DALNETRALanguage.kULKlingon)
            {
                AltaLor.KlingonIsLastUsedWordHuntDictionary = true;
            }
            else
            {
                AltaLor.KlingonIsLastUsedWordHuntDictionary = false;
            }
            NavigateToWebHome();
            
        }

        void webBrowser_ChangeLanguageLoadCompleted(object sender, NavigationEventArgs e)
        {
            // Removes itself so only the load started by this selection change reruns the search.
            // The status bar is then redrawn for the new module's registration state.
            webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowser_ChangeLanguageLoadCompleted);
            ULWordHuntToolState state = CreateStateFromUI() ;
            if ( state.Module.IsReversible )
            {
                swapLanguagesButton.IsEnabled = true;
            }
            else
            {
                swapLanguagesButton.IsEnabled = false;
            }
           
            DoSearchAndDrawResults(state);
            UpdateStatusBar();
        }

        void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if ( stateForReplayingWhenDoneLoading != null )
            {
                // Runs at most once, because the field is set to null right after; the swap button
                // is then updated for whatever module the replay left selected.
                stateForReplayingWhenDoneLoading.Replay(MainWindow.NavigationService ,NavigationMode.New ) ;
                stateForReplayingWhenDoneLoading = null;
                if ((languageChooser.SelectedItem as ULModuleInfo).IsReversible)
                {
                    swapLanguagesButton.IsEnabled = true;
                }
                else
                {
                    swapLanguagesButton.IsEnabled = false;
                }
            }
            // Set after any replay, so the DOM counts as loaded for all later searches on this
            // page.
            webBrowserIsLoaded = true;
            FocusAndSelectAllOnSearchBox();
        }

        void buyButton_Click(object sender, RoutedEventArgs e)
        {
            // The checkout address is built from the selected module's store product code and
            // opened in the external browser.
            StringBuilder buyUrlBuilder = new System.Text.StringBuilder("https://www.cleverbridge.com/YOUR_ACCOUNT_ID/?scope=checkout&cart=");
            buyUrlBuilder.Append((languageChooser.SelectedItem as ULModuleInfo).StoreProductCode());
            buyUrlBuilder.Append("&continueurl=http%3a%2f%2fwww.dictionary-shop.example%2fen%2f&cookie=true");
            AltaLor.LaunchExternalWebBrowser(buyUrlBuilder.ToString());
        }

        public void FocusAndSelectAllOnSearchBox()
        {
            //This gives the keyboard focus to the search box
            SearchBox.Focus();
            SearchBox.SelectAll();
        }
        
        public void NavigateToWebHome()
        {
            Uri uri = new Uri(HomePageFullPath);
            webBrowser.Navigate(uri);
            // Besides navigating, this recolours testToolChrome to match the page being loaded. In
            // both branches two stops share offset 0.5, so the top and bottom halves meet in a
            // hard edge instead of one smooth blend.
            if (HomePageFileName == "ULToolPowerSearchKlingon.html")
            {
                GradientStopCollection gradStops = new GradientStopCollection();
                gradStops.Add(new GradientStop(Color.FromRgb(0x60, 0x60, 0x60), 0.0d));
                gradStops.Add(new GradientStop(Color.FromRgb(0x3B, 0x3B, 0x3B), 0.5d));
                gradStops.Add(new GradientStop(Color.FromRgb(0x23, 0x23, 0x23), 0.5d));
                gradStops.Add(new GradientStop(Color.FromRgb(0x02, 0x02, 0x02), 1.0d));
                LinearGradientBrush vertGradientBrush = new LinearGradientBrush(gradStops, new Point(0, 0), new Point(0, 1));
                testToolChrome.Background = vertGradientBrush;
            }
            else
            {
                GradientStopCollection gradStops = new GradientStopCollection();
                gradStops.Add(new GradientStop(Color.FromRgb(0x54, 0x84, 0xcd), 0.0d));
                gradStops.Add(new GradientStop(Color.FromRgb(0x42, 0x62, 0x91), 0.5d));
                gradStops.Add(new GradientStop(Color.FromRgb(0x27, 0x3d, 0x67), 0.5d));
                gradStops.Add(new GradientStop(Color.FromRgb(0x00, 0x5C, 0xAE), 1.0d));
                LinearGradientBrush vertGradientBrush = new LinearGradientBrush(gradStops, new Point(0, 0), new Point(0, 1));
                testToolChrome.Background = vertGradientBrush;
            }
        }

        /// <summary>
        /// Refreshing the provider makes bindings that use it reread their data, for example after
        /// the interface culture changes.
        /// </summary>
        public void RefreshCultureDataProvider()
        {
            (this.Resources["CultureResourcesProvider"] as ObjectDataProvider).Refresh();
        }

        public ULWordHuntToolState CreateStateFromUI()
        {
            // The search options are read from checkboxes in the page's DOM. Before LoadCompleted
            // there is nothing to read, and with no dictionary installed nothing to search in, so
            // callers get null and DoSearchAndDrawResults ignores it.
            if (webBrowserIsLoaded == false || languageChooser.SelectedItem == null)
            {
                // Won't be able to get check box values if DOM not loaded
                return null;
            }
            // Refreshes the three cached options so the state matches the checkboxes at this
            // moment. The search text is taken from the searchBox field, which the SearchBox
            // property has filled by this point.
            GetSearchPreferencesFromWebUI();
            return new ULWordHuntToolState(searchBox.Text, (ULModuleInfo) languageChooser.SelectedItem, ignoreCapitalization, ignoreAccents, wholeWordsOnly, fontSize);
        }

        public void GetSearchPreferencesFromWebUI()
        {
            // Each value comes from a page script and is unboxed to bool, so the script must
            // return a boolean or the cast throws.
            wholeWordsOnly = (bool) webBrowser.InvokeScript("getUseWholeWordsOnly");
            ignoreAccents = (bool) webBrowser.InvokeScript("getIgnoreAccents");
            ignoreCapitalization = (bool) webBrowser.InvokeScript("getIgnoreCapitalization");
        }

        public void SetSearchPreferencesInWebUI(bool? wholeWordsOnly, bool? ignoreAccents, bool? ignoreCapitalization)
        {
            // The three values are passed to the page script as arguments in this order; null
            // values are passed as they are.
            object[] parms = new object[] {wholeWordsOnly, ignoreAccents, ignoreCapitalization};
            webBrowser.InvokeScript("setSearchPreferences", parms);
        }

        public void SelectModuleInLanguageChooser(ULModuleInfo mi)
        {
            // While handlers are enabled, this selection raises SelectionChanged, which reloads
            // the page and reruns the search. The swap button is updated here directly because
            // that handler is not always attached.
            languageChooser.SelectedItem = mi;
            if (mi.IsReversible)
            {
                  swapLanguagesButton.IsEnabled = true;
            }
            else
            {
                swapLanguagesButton.IsEnabled = false;
            }
        }

        public void SelectNextModuleInLanguageChooser()
        {
            // Wraps around: with three modules, index 0 goes to 1, 1 goes to 2, and 2 goes back to
            // 0.
            if (languageChooser.SelectedIndex < (languageChooser.Items.Count) - 1)
            {
                languageChooser.SelectedIndex += 1;
            }
            else
            {
                languageChooser.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns false when nothing is selected, the module is not reversible, or no matching
        /// entry is found. The match must have the same Product with the search and translation
        /// languages swapped, so a module searching X with translations in Y selects the entry
        /// searching Y with translations in X.
        /// </summary>
        public Boolean ChangeSearchDirection()
        {
            // Doesn't do the search, just changes the languageChooser appropriately.
            ULModuleInfo selectedModule = languageChooser.SelectedItem as ULModuleInfo;
            if (selectedModule == null)
            {
                return false;
            }
            if (selectedModule.IsReversible == false)
            {
                return false;
            }
            Console.WriteLine("selected: " + selectedModule);
            foreach (ULModuleInfo candidateModule in languageChooser.ItemsSource)
            {
                if (candidateModule.Product == selectedModule.Product &&
                    candidateModule.SearchLanguage == selectedModule.TranslationLanguage &&
                    candidateModule.TranslationLanguage == selectedModule.SearchLanguage)
                {
                    Console.WriteLine("reversed: " + selectedModule);
                    SelectModuleInLanguageChooser(candidateModule);
                    return true;
                }
            }
            return false;
        }

        public void UpdateStatusBar()
        {
            // Both branches clear this tool's section first, so repeated calls do not stack status
            // items. With nothing selected, the section is only cleared.
            if (languageChooser.SelectedItem != null && (languageChooser.SelectedItem as ULModuleInfo).IsRegistered == false)
            {
                MainWindow.ClearToolStatusBarSection();
                StatusBarItem expirationStatusBarItem = new StatusBarItem();
                expirationStatusBarItem.HorizontalAlignment = HorizontalAlignment.Right;
                StackPanel expirationStatStackPanel = new StackPanel();
                expirationStatStackPanel.Orientation = Orientation.Horizontal;
                TextBlock statusTextBlock = new TextBlock();
                statusTextBlock.VerticalAlignment = VerticalAlignment.Center;
                int daysLeft = (languageChooser.SelectedItem as ULModuleInfo).DaysLeft;
                if ( daysLeft == -1 )
                {
                    statusTextBlock.Text = Properties.Resources.statusBarExpiredText;
                }
                else if (daysLeft == 1)
                {
                    statusTextBlock.Text = Properties.Resources.statusBarSingluarText;
                }
                else
                {
                    statusTextBlock.Text = String.Format(Properties.Resources.statusBarPluralText, daysLeft);
                }
                expirationStatStackPanel.Children.Add(statusTextBlock);
                // The button is a shared page resource, so each call adds the same instance to the
                // new panel and attaches buyButton_Click again.
                Button purchaseButton = Resources["statusBarBuyButton"] as Button;
                purchaseButton.Click += new RoutedEventHandler(buyButton_Click);
                expirationStatStackPanel.Children.Add(purchaseButton);
                expirationStatusBarItem.Content = expirationStatStackPanel;
                MainWindow.AddItemToStatusBar(expirationStatusBarItem);
            }
            else
            {
                MainWindow.ClearToolStatusBarSection();
            }
        }


        public void DoSearchAndDrawResults(ULWordHuntToolState state)
        {
            // Nothing happens for a null state (page not loaded or no dictionary) or for empty
            // text. An expired module only shows the expiry page, and no search runs.
            if (state == null || String.IsNullOrEmpty(state.SearchText) )
            {
                return;
            }
            if (state.Module.IsExpired)
            {
                webBrowser.InvokeScript("displayExpirationMessage", AltaLor.HtmlForExpiredReminderPage(state.Module.NonDirectionalDisplayText, (languageChooser.SelectedItem as ULModuleInfo).StoreProductCode()));
                return;
            }
            // The state passed in is not kept here: when the running search's cancellation
            // completes, searchWorker_RunWorkerCompleted builds a new state from the UI, so quick
            // repeated requests collapse into one search on the latest input.
            if (searchWorker.IsBusy)
            {
                // Cache next search as soon as the canceled search is done
                Console.WriteLine("DEBUG postponing re-search until cancellation is complete.");
                startNewSearchOnNextWorkerCancel = true;
                searchWorker.CancelAsync();
            }
            else
            {
                Console.WriteLine("DEBUG performing search");
                PrepareResultsDisplayForSearch();
                // The previous search becomes a journal entry before it is replaced, so each new
                // search lets Back return to the one before it.
                if (stateAtLastSearch != null)
                {
                    NavigationService.AddBackEntry(stateAtLastSearch);
                }
                stateAtLastSearch = state;
                ProgressBar.Visibility = Visibility.Visible ;
                searchWorker.RunWorkerAsync(state);
            }
            // Focus returns to the search box after a replay even when it already had focus, so
            // the text is selected again.
            if ( !searchBox.IsFocused || state.IsCurrentlyReplaying )
            {
                FocusAndSelectAllOnSearchBox();
            }
        }

        public void PrepareResultsDisplayForSearch()
        {
            // Tells the page to get ready for the incremental results that
            // searchWorker_ProgressChanged will send.
            webBrowser.InvokeScript("willSendIncrementalResults");
        }

        /// <summary>
        /// Runs on a background thread, so it only passes the worker and state along. PerformSearch
        /// uses the worker for progress and cancellation, and its int result reaches
        /// searchWorker_RunWorkerCompleted, where 0 means no entries.
        /// </summary>
        void searchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ULWordHuntToolState state = e.Argument as ULWordHuntToolState;

            int result = ULWordHuntToolSearchFacility.PerformSearch((BackgroundWorker) sender, state);

            e.Result = result;
        }

        /// <summary>
        /// Runs on the UI thread. The percentage drives the progress bar, and a non-null UserState
        /// is passed as it is to the same page script that the no-results message uses.
        /// </summary>
        void searchWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Console.WriteLine("progress changed");
            ProgressBar.Value = e.ProgressPercentage;
            if ( e.UserState != null )
            {
                webBrowser.InvokeScript("didUpdateResultIncrementally", e.UserState);
            }
            
        }

        /// <summary>
        /// The worker is no longer busy when this runs, so a postponed search can start at once.
        /// The no-results message appears only when the result is 0 and no postponed search is
        /// pending. Other results were already delivered through progress reports.
        /// </summary>
        void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("DEBUG search completed");
            ProgressBar.Visibility = Visibility.Hidden;

            if (startNewSearchOnNextWorkerCancel)
            {
                Console.WriteLine("DEBUG resuming postponed search");
                startNewSearchOnNextWorkerCancel = false;
                DoSearchAndDrawResults(CreateStateFromUI());
            }
            else
            {
                if ((int) e.Result == 0)
                {
                    StringBuilder html = new StringBuilder();
                    html.Append("<div class='ULMessage'><h1>");
                    html.Append(Properties.Resources.NoEntriesFoundHeader);
                    html.Append("</h1><p>");
                    html.Append(Properties.Resources.NoEntriesBody);
                    html.Append("</p></div>");
                    webBrowser.InvokeScript("didUpdateResultIncrementally", html.ToString());
                }
            }
        }

        /// <summary>
        /// WPF calls this when journaling the page. It returns the last search, or a state built
        /// from the UI if no search has run yet, which is null while the page is not loaded or no
        /// dictionary is selected.
        /// </summary>
        public CustomContentState GetContentState()
        {
            if (stateAtLastSearch == null)
            {
                return CreateStateFromUI();
            }
            return stateAtLastSearch;
        }
    }
}

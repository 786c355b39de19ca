/*
 * Runs dictionary lookups from a search box and a module chooser through ObneTroSearchFacility,
 * and shows the results in an embedded web browser by calling script functions in a local HTML
 * page. The constructor builds six Ctrl-key bindings, fills the chooser and calls
 * EnableEventHandling. That method and DisableEventHandling add and remove the same handlers and
 * window-level bindings, and code that sets the search box or chooser itself sits between them so
 * no search fires. Changing module or clearing the box reloads the HTML page, and searches that
 * need the page wait on LoadCompleted handlers that remove themselves. Each search is kept in
 * stateAtLastSearch, which feeds back-stack entries, re-runs and GetContentState, while clicks in
 * the page come back through jsResponder events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DALNETRA;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media;
using ObneTro.Properties;
using raltetia;
using raltetia.Tools;
using Microsoft.Win32;
using System.Windows.Resources;
using System.Windows.Interop;
using System.IO;
using System.Windows.Threading;

namespace ObneTro
{
    public partial class ObneTroHomePage : Page, IProvideCustomContentState
    {
        /// <summary>
        /// Set by the state-taking constructor right after it starts loading the home page.
        /// webBrowser_LoadCompleted replays it once and then sets it back to null, so it is
        /// replayed at most once.
        /// </summary>
        private ObneTroState stateForReplayingWhenDoneLoading = null;
        /// <summary>
        /// Stays null until a font-size command runs. After that it holds the size the page reports
        /// back, and CreateStateFromUI copies it into every state.
        /// </summary>
        private int? fontSize = null;
        /// <summary>
        /// Set after every search that reaches the drawing step. It is the baseline
        /// SaveStateIfNecessary compares with, the state re-run after a delete, and what
        /// GetContentState returns. It is null before the first search.
        /// </summary>
        protected ObneTroState stateAtLastSearch = null;

        /// <summary>
        /// Each InputBinding ties a Ctrl-key gesture to one of the static routed commands, and its
        /// CommandBinding runs this page's handler. Both are added to the main window, not the
        /// page, so the keys work wherever focus is. They are kept as fields so
        /// DisableEventHandling can remove the very same instances.
        /// </summary>
        protected InputBinding swapLangInputBinding;
        protected CommandBinding swapLangCommandBinding;
        protected InputBinding changeDictionaryInputBinding;
        protected CommandBinding changeDictionaryCommandBinding;
        protected InputBinding newDefinitionInputBinding;
        protected CommandBinding newDefinitionCommandBinding;
        protected InputBinding webBrowserFocusInputBinding;
        protected CommandBinding webBrowserFocusCommandBinding;
        protected InputBinding increaseFontSizeInputBinding;
        protected CommandBinding increaseFontSizeCommandBinding;
        protected InputBinding decreaseFontSizeInputBinding;
        protected CommandBinding decreaseFontSizeCommandBinding;

        // Handles callback functions from the javascript.
        protected ObneTroJSResponder jsResponder = new ObneTroJSResponder();

        private ToggleButton toggle;

        #region Properties

        /// <summary>
        /// Filled lazily by the SearchBox property. CreateStateFromUI reads this field directly, so
        /// the property must have been read once before it.
        /// </summary>
        protected TextBox searchBox;

        /// <summary>
        /// Looks the box up once in the main window's resources under the "searchBox" key and
        /// caches it. The as-cast gives null if that resource is not a TextBox.
        /// </summary>
        public TextBox SearchBox
        {
            get
            {
                if (searchBox == null)
                {
                    // This is a bizzare way to get access to the search box 
                    // but because we are running inside the navigation 
                    // windows hosting page, we can't use 'this' to get 
                    // searchbox.  This code returns the local resource, search box
                    searchBox = MainWindow.FindResource("searchBox") as TextBox;
                }
                return searchBox;
            }
        }

        protected MainForm mainWindow;

        /// <summary>
        /// Caches the application's main window cast to MainForm on the first read. Later reads
        /// return that cached object even if the application's main window changes.
        /// </summary>
        public MainForm MainWindow 
        { 
            get 
            { 
                if(mainWindow == null)
                {
                    mainWindow = System.Windows.Application.Current.MainWindow as MainForm;
                }
                return mainWindow; 
            } 
        }

        /// <summary>
        /// Picks the Klingon page when AltaLor reports Klingon as the last used dictionary.
        /// NavigateToWebHome compares against the same Klingon file name to choose the chrome
        /// brush, so the two strings must match.
        /// </summary>
        public string HomePageFileName
        {
            get
            {
                if (AltaLor.KlingonIsLastUsedDictionary)
                {
                    return "ULToolDictionaryKlingon.html";
                }
                else
                {
                    return "ULToolDictionary.html";
                }

            }
        }
        /// <summary>
        /// Joins the web home directory with the chosen file. NavigateToWebHome builds a Uri from
        /// it, and new Uri(string) rejects a relative path, so the result must come out absolute.
        /// </summary>
        public string HomePageFullPath
        {
            get
            {
                return System.IO.Path.Combine(AltaLor.WebHomeDirectoryPath, this.HomePageFileName);
            }
        }

        // Used keep track of which language the user just right clicked on
        public KeyValuePair<String, DALNETRALanguage> LastWordRightClickedOn { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// These commands are static and shared by every instance of the page. The bindings that
        /// give them handlers are per instance and live on the main window.
        /// </summary>
        public static RoutedCommand SwapLanguagesRoutedCommand = new RoutedCommand();
        public static RoutedCommand changeDictionaryRoutedCommand = new RoutedCommand();
        public static RoutedCommand newDefinitionRoutedCommand = new RoutedCommand();
        public static RoutedCommand webBrowserFocusRoutedCommand = new RoutedCommand();
        public static RoutedCommand increaseFontSizeRoutedCommand = new RoutedCommand();
        public static RoutedCommand decreaseFontSizeRoutedCommand = new RoutedCommand();
        
        #endregion

        #region Constructors

        /// <summary>
        /// Order matters here. InitializeComponent creates the buttons that get commands, and the
        /// chooser is filled before UpdateStatusBar and CreateStateFromUI read its selection, so at
        /// least one module must exist. EnableEventHandling comes after PopulateLanguageMenu, so
        /// selecting the first item does not fire languageChooser_SelectionChanged and reload the
        /// page.
        /// </summary>
        public ObneTroHomePage()
        {
            InitializeComponent();
            
            #region Init Input Bindings
            // Toggle language bookmarks
            this.swapLangInputBinding = new InputBinding(ObneTroHomePage.SwapLanguagesRoutedCommand, 
                new KeyGesture(Key.L, ModifierKeys.Control));
            this.swapLangCommandBinding = new CommandBinding(ObneTroHomePage.SwapLanguagesRoutedCommand);
            this.swapLangCommandBinding.Executed += 
                new ExecutedRoutedEventHandler(this.SwapLanguagesRoutedCommand_Executed);

            // The button raises the same routed command as Ctrl+L. The command bubbles up to the
            // main window's command binding, so a click and the keystroke run the same handler.
            this.swapLanguagesButton.Command = ObneTroHomePage.SwapLanguagesRoutedCommand;

            // Change dictionaries
            this.changeDictionaryInputBinding = new InputBinding(ObneTroHomePage.changeDictionaryRoutedCommand, 
                new KeyGesture(Key.M, ModifierKeys.Control));
            this.changeDictionaryCommandBinding = new CommandBinding(ObneTroHomePage.changeDictionaryRoutedCommand);
            this.changeDictionaryCommandBinding.Executed += 
                new ExecutedRoutedEventHandler(this.changeDictionaryCommandBinding_Executed);

            // New Definition
            this.newDefinitionInputBinding = new InputBinding(ObneTroHomePage.newDefinitionRoutedCommand, 
                new KeyGesture(Key.N, ModifierKeys.Control));
            this.newDefinitionCommandBinding = new CommandBinding(ObneTroHomePage.newDefinitionRoutedCommand);
            this.newDefinitionCommandBinding.Executed += 
                new ExecutedRoutedEventHandler(this.newDefinitionCommandBinding_Executed);
            // Clicking the add button opens the same dialog as Ctrl+N.
            this.addDefinitionButton.Command = ObneTroHomePage.newDefinitionRoutedCommand;

            // focus web browser            
            this.webBrowserFocusInputBinding = new InputBinding(ObneTroHomePage.webBrowserFocusRoutedCommand, 
                new KeyGesture(Key.H, ModifierKeys.Control));
            this.webBrowserFocusCommandBinding = new CommandBinding(ObneTroHomePage.webBrowserFocusRoutedCommand);            
            this.webBrowserFocusCommandBinding.Executed += 
                new ExecutedRoutedEventHandler(this.webBrowserFocusCommandBinding_Executed);                
            
            // Increase font size
            this.increaseFontSizeInputBinding = new InputBinding(ObneTroHomePage.increaseFontSizeRoutedCommand,
                new KeyGesture(Key.OemPlus, ModifierKeys.Control));
            this.increaseFontSizeCommandBinding = new CommandBinding(ObneTroHomePage.increaseFontSizeRoutedCommand);            
            this.increaseFontSizeCommandBinding.Executed +=
                new ExecutedRoutedEventHandler(this.increaseFontSizeCommandBinding_Executed);
            
            // Decrease Font size
            this.decreaseFontSizeInputBinding = new InputBinding(ObneTroHomePage.decreaseFontSizeRoutedCommand,
                new KeyGesture(Key.OemMinus, ModifierKeys.Control));
            this.decreaseFontSizeCommandBinding = new CommandBinding(ObneTroHomePage.decreaseFontSizeRoutedCommand);
            this.decreaseFontSizeCommandBinding.Executed +=
                new ExecutedRoutedEventHandler(this.decreaseFontSizeCommandBinding_Executed);
            // The buttons and the Ctrl+Plus / Ctrl+Minus keys run the same handlers, which call
            // the page's font script and read the size back.
            this.increaseFontButton.Command = ObneTroHomePage.increaseFontSizeRoutedCommand;
            this.decreaseFontButton.Command = ObneTroHomePage.decreaseFontSizeRoutedCommand;
            #endregion

            PopulateLanguageMenu();

            UpdateStatusBar();

            // Reading SearchBox here also fills the searchBox field that CreateStateFromUI reads
            // next.
            EnableEventHandling();

            // Update with initial state
            ObneTroState state = CreateStateFromUI();

            // Disable buttons if the current module is unreversed
            if (state.Module.IsReversible) 
            {
                // Swapping is only offered when the module has a reverse;
                // SelectModuleInLanguageChooser and the language-change load handler keep this
                // flag in step later.
                swapLanguagesButton.IsEnabled = true;
            }
            else 
            {
                swapLanguagesButton.IsEnabled = false;
            }

            // Connect javascript callbacks to C#
            this.webBrowser.ObjectForScripting = jsResponder;

            // Catch this event at the window level to check if we need to gobble it
            this.MainWindow.Navigating += new NavigatingCancelEventHandler(this.MainWindow_Navigating);

            // Give the tool the correct chrome color based on dictionary
            // This is necessary for when we navigate away from the tool
            // and later come back, despite the xaml.
            ToolCultureResources.UpdateToolsCulture(this);

            // Puts the cursor in the box with any text selected, so the next keystroke starts a
            // new search.
            FocusAndSelectAllOnSearchBox();


        }

        /// <summary>
        /// Runs the plain constructor first, then sets the Klingon flag from the state's module, so
        /// HomePageFileName loads the matching page. For example, a state whose translation
        /// language is Klingon sets the flag to true before NavigateToWebHome. WebBrowser.Navigate
        /// returns before loading ends, so storing the state afterwards still comes before the
        /// load-completed replay.
        /// </summary>
        public ObneTroHomePage(ObneTroState state)
            : this()
        {
            // Writes the flag only when it differs from the current value.
            if (state.Module.SearchLanguage == DALNETRALanguage.kULKlingon || state.Module.TranslationLanguage == DALNETRALanguage.kULKlingon)
            {
                if (!AltaLor.KlingonIsLastUsedDictionary)
                    AltaLor.KlingonIsLastUsedDictionary = true;

            }
            else
            {
                if (AltaLor.KlingonIsLastUsedDictionary)
                    AltaLor.KlingonIsLastUsedDictionary = false;
            }
            this.NavigateToWebHome();
            this.stateForReplayingWhenDoneLoading = state;
        }

        #endregion

        #region Layout
        public override void  OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Finds the chooser's toggle button by its template part name. The as-cast leaves the
            // field null if the template lacks that part.
            toggle = languageChooser.Template.FindName("PART_toggleButton", this.languageChooser) 
                as ToggleButton;
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Fetch products via the utilities, and put a list of the ULModuleInfos 
        /// and associated names into the combo box.
        /// </summary>
        protected void PopulateLanguageMenu()
        {
            // populate language chooser combo box
            this.languageChooser.ItemsSource = ULModuleInfo.ModuleInfosForDisplay(true,true);
                
            // if nothing is selected
            if (this.languageChooser.Items.Count > 0)
            {
                // Selects the first module; with an empty list nothing is selected, and the
                // selection readers elsewhere in the page need one to exist.
                this.languageChooser.SelectedIndex = 0;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Turn on event handling in various places. Called by constructor, but also 
        /// re-enabled after programatic updates to combo boxes and such.
        /// </summary>
        public void EnableEventHandling()
        {
            // I update searches onn text changed rather than on keyup commands, 
            // otherwise if a user changes languages then clicks on the text
            // box the last search doesn't update. For example if you have dictionary mode 
            // selected and you have "cat" typed in the search box, hit l for double 
            // dictionary mode, then click on the search box you would still see the results
            // for cat rather than the empty string.
            this.SearchBox.TextChanged += 
                new TextChangedEventHandler(this.searchBox_TextChanged);
            // A chooser change reloads the page and then re-runs the search.
            this.languageChooser.SelectionChanged += 
                new SelectionChangedEventHandler(this.languageChooser_SelectionChanged);

            // Subscribe to event
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange +=
                new InterfaceLanguageDidChangeHandler(this.EventCoordinatior_InterfaceLanguageDidChange);
            
            // Subscribe
            this.jsResponder.UserClickedAWord += new UserClickedAWordHandler(this.jsResponder_UserClickedAWord);
            // The page's script reports clicks through jsResponder, so these four subscriptions
            // carry every word click, right-click, edit and delete back into C#.
            this.jsResponder.UserRightClicked += new UserRightClickedHandler(this.jsResponder_UserRightClicked);
            this.jsResponder.UserClickedDeleteAddition += new UserClickedDeleteAdditionHandler(jsResponder_UserClickedDeleteAddition);
            this.jsResponder.UserClickedEditAddition += new UserClickedEditAdditionHandler(jsResponder_UserClickedEditAddition);

            // Register global input binding that people always expect to work
            this.MainWindow.InputBindings.Add(swapLangInputBinding);
            // Registered on the main window, so they work while focus is in the browser. Each call
            // adds the same instances again, so every call must be paired with
            // DisableEventHandling, or bindings and event handlers pile up and fire twice.
            this.MainWindow.CommandBindings.Add(swapLangCommandBinding);

            this.MainWindow.InputBindings.Add(changeDictionaryInputBinding);
            this.MainWindow.CommandBindings.Add(changeDictionaryCommandBinding);

            this.MainWindow.InputBindings.Add(newDefinitionInputBinding);
            this.MainWindow.CommandBindings.Add(newDefinitionCommandBinding);

            this.MainWindow.InputBindings.Add(webBrowserFocusInputBinding);
            this.MainWindow.CommandBindings.Add(webBrowserFocusCommandBinding);

            this.MainWindow.InputBindings.Add(increaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Add(increaseFontSizeCommandBinding);

            this.MainWindow.InputBindings.Add(decreaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Add(decreaseFontSizeCommandBinding);

            // Return re-runs the current search; typing itself is handled by TextChanged.
            this.SearchBox.KeyDown += new System.Windows.Input.KeyEventHandler(SearchBox_KeyDown);
            // Registering a product changes whether the trial notice shows, so the status bar is
            // rebuilt.
            AltaLor.EventCoordinatior.ProductWasRegistered += new ProductWasRegisteredHandler(EventCoordinatior_ProductWasRegistered);
        }

        /// <summary>
        /// Removes handlers set up in EnableEventHandling.  Needs to happen
        /// early in the navigation process. 
        /// </summary>
        public void DisableEventHandling() 
        {
            // Removing a freshly built delegate works because delegates with the same target and
            // method compare equal, so this detaches the one added in EnableEventHandling.
            this.SearchBox.TextChanged -= 
                new TextChangedEventHandler(searchBox_TextChanged);
            this.languageChooser.SelectionChanged -=
                new SelectionChangedEventHandler(this.languageChooser_SelectionChanged);

            // Unsubscribe from event
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange -=
                new InterfaceLanguageDidChangeHandler(this.EventCoordinatior_InterfaceLanguageDidChange);

            // Unsubscribe
            this.jsResponder.UserClickedAWord -= new UserClickedAWordHandler(this.jsResponder_UserClickedAWord);
            this.jsResponder.UserRightClicked -= new UserRightClickedHandler(this.jsResponder_UserRightClicked);
            this.jsResponder.UserClickedDeleteAddition -= new UserClickedDeleteAdditionHandler(jsResponder_UserClickedDeleteAddition);
            this.jsResponder.UserClickedEditAddition -= new UserClickedEditAdditionHandler(jsResponder_UserClickedEditAddition);

            this.MainWindow.InputBindings.Remove(swapLangInputBinding);
            this.MainWindow.CommandBindings.Remove(swapLangCommandBinding);

            this.MainWindow.InputBindings.Remove(changeDictionaryInputBinding);
            this.MainWindow.CommandBindings.Remove(changeDictionaryCommandBinding);

            this.MainWindow.InputBindings.Remove(newDefinitionInputBinding);
            this.MainWindow.CommandBindings.Remove(newDefinitionCommandBinding);

            this.MainWindow.InputBindings.Remove(webBrowserFocusInputBinding);
            this.MainWindow.CommandBindings.Remove(webBrowserFocusCommandBinding);

            this.MainWindow.InputBindings.Remove(increaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Remove(increaseFontSizeCommandBinding);

            this.MainWindow.InputBindings.Remove(decreaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Remove(decreaseFontSizeCommandBinding);

            this.SearchBox.KeyDown -= new System.Windows.Input.KeyEventHandler(SearchBox_KeyDown);
            // After this call, programmatic text or selection changes run no search, which is why
            // callers wrap such edits between Disable and Enable.
            AltaLor.EventCoordinatior.ProductWasRegistered -= new ProductWasRegisteredHandler(EventCoordinatior_ProductWasRegistered);

        }

        /// <summary>
        /// Rebuilds the trial or registered status bar for the selected module.
        /// </summary>
        void EventCoordinatior_ProductWasRegistered(object sender, ProductWasRegisteredEventArgs e)
        {
            UpdateStatusBar();
        }

        void SearchBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // An empty box is ignored. Re-running an unchanged search adds no back entry, since
            // SaveStateIfNecessary sees the same text and module.
            if (e.Key == Key.Return && !String.IsNullOrEmpty(this.SearchBox.Text))
            {
                FocusAndSelectAllOnSearchBox();
                ObneTroState state = CreateStateFromUI();
                this.DoSearchAndDrawResults(state);
            }

        }
        /// <summary>
        /// The stored size is whatever the page reports after the change, not a locally computed
        /// value, and it travels in later states. The cast needs the script's return value to unbox
        /// to int.
        /// </summary>
        private void increaseFontSizeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            webBrowser.InvokeScript("increaseFontSize");
            fontSize = (int)webBrowser.InvokeScript("getFontSize");
        }
        private void decreaseFontSizeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            webBrowser.InvokeScript("decreaseFontSize");
            fontSize = (int)webBrowser.InvokeScript("getFontSize");
        }




        /// <summary>
        /// With no document loaded, nothing happens. Otherwise the home page is reloaded, and the
        /// self-removing handler below re-runs the search and moves focus into the browser once it
        /// has loaded.
        /// </summary>
        private void webBrowserFocusCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // if we don't do this first then some tools will whine because tabintoing doesn't do
            // anything because nothing is loaded into the browser.
            if (webBrowser.Document != null)
            {
                this.webBrowser.LoadCompleted += new LoadCompletedEventHandler(webBrowserFocus_LoadCompleted);
                this.NavigateToWebHome();
            }
        }

        /// <summary>
        /// Removes itself first, so it runs once per Ctrl+H. The reload wiped the results, so the
        /// search is drawn again before TabInto with First moves keyboard focus to the browser's
        /// first focusable element.
        /// </summary>
        private void webBrowserFocus_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this.webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowserFocus_LoadCompleted);
            ObneTroState state = this.CreateStateFromUI();
            this.DoSearchAndDrawResults(state);

            System.Windows.Interop.IKeyboardInputSink tabInto = (System.Windows.Interop.IKeyboardInputSink)webBrowser;
            tabInto.TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }



        /// <summary>
        /// Opens a modal dialog owned by the main window and gives it this page; ShowDialog blocks
        /// until the dialog closes.
        /// </summary>
        public void newDefinitionCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddDefinitionPopup defWindow = new AddDefinitionPopup(this);
            defWindow.Owner = this.MainWindow;
            defWindow.ShowDialog();
        }

        /// <summary>
        /// Only changes the selection; the selection-changed handler then reloads the page and
        /// re-runs the search.
        /// </summary>
        public void changeDictionaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectNextModuleInLanguageChooser();
        }
        /// <summary>
        /// Returns false without action when no reverse module exists; the result is ignored here.
        /// </summary>
        public void SwapLanguagesRoutedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ChangeSearchDirection();
        }

        /// <summary>
        /// When the window leaves for other content, this instance detaches everything, including
        /// this handler. When it navigates to this page with no journal state, it arms the one-shot
        /// handler that replays stateForReplayingWhenDoneLoading.
        /// </summary>
        private void MainWindow_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Content != this)
            {
                DisableEventHandling();
                // Navigation to other pages completely destroys this tool instance, so remove this handler.
                MainWindow.Navigating -= new NavigatingCancelEventHandler(this.MainWindow_Navigating);
                return;
            }

            if (e.TargetContentState == null)
            {
                this.webBrowser.LoadCompleted += new LoadCompletedEventHandler(this.webBrowser_LoadCompleted);
            }
        }

        /// <summary>
        /// Searches on every edit. Clearing the box reloads the home page instead, which wipes the
        /// displayed results.
        /// </summary>
        public void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(this.SearchBox.Text))
            {
                ObneTroState state = CreateStateFromUI();
                this.DoSearchAndDrawResults(state);
            }
            else
            {
                this.NavigateToWebHome();
            }

        }

        /// <summary>
        /// The load handler is attached before Navigate is called, so it cannot miss the load. The
        /// Klingon flag is set from the new module's languages first, so HomePageFileName and the
        /// chrome pick the right page.
        /// </summary>
        private void languageChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Wait until done loading to play the new search.  Otherwise one sometimes gets
            // results from the last module, possibly a difference between WPF's default 
            // caching options, and IE's not being able to cache 3 Klingon delete
            // icons.
            this.webBrowser.LoadCompleted += new LoadCompletedEventHandler(webBrowser_ChangeLanguageLoadCompleted);
            if ((this.languageChooser.SelectedItem as ULModuleInfo).SearchLanguage == DALNETRALanguage.kULKlingon
                || (this.languageChooser.SelectedItem as ULModuleInfo).TranslationLanguage == DALNETRALanguage.kULKlingon)
            {
                AltaLor.KlingonIsLastUsedDictionary = true;
            }
            else
            {
                AltaLor.KlingonIsLastUsedDictionary = false;
            }
            this.NavigateToWebHome();

        }

        /// <summary>
        /// Removes itself so it runs once per module change, updates the swap button for the new
        /// module and re-runs the search on the reloaded page.
        /// </summary>
        private void webBrowser_ChangeLanguageLoadCompleted(object sender, NavigationEventArgs e)
        {
            this.webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowser_ChangeLanguageLoadCompleted);
            ObneTroState state = CreateStateFromUI();
            if (state.Module.IsReversible)
            {
                swapLanguagesButton.IsEnabled = true;
            }
            else
            {
                swapLanguagesButton.IsEnabled = false;
            }

            // Only updates if searchbox has text
            this.DoSearchAndDrawResults(state);
            UpdateStatusBar();
        }
        /// <summary>
        /// Builds a checkout address with the selected module's store product code and opens it in
        /// the external browser.
        /// </summary>
        private void buyButton_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder("https://www.cleverbridge.com/YOUR_STORE_ID/?scope=checkout&cart=");
            sb.Append((this.languageChooser.SelectedItem as ULModuleInfo).StoreProductCode());
            sb.Append("&continueurl=http%3a%2f%2fwww.vendor.example%2fen%2f&cookie=true");
            AltaLor.LaunchExternalWebBrowser(sb.ToString());
        }

        #endregion

        #region AltaLor Callbacks
        /// <summary>
        /// Handlers are off while the list is rebuilt, so resetting the selection to the first item
        /// and restoring the old one run no search or reload. Setting ItemsSource to null first
        /// makes the chooser take the fresh list with display text in the new language.
        /// </summary>
        private void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            // We want to wipe out the display text sets, so things don't get 
            // messed up.
            this.DisableEventHandling();
            ULModuleInfo mi = this.languageChooser.SelectedItem as ULModuleInfo;
            this.languageChooser.ItemsSource = null;
            this.PopulateLanguageMenu();

            // Reselecting the saved module keeps the user's dictionary across the language change.
            if (mi != null)
            {
                this.SelectModuleInLanguageChooser(mi);
            }
            UpdateStatusBar();
            this.EnableEventHandling();
        }
        #endregion


        #region Javascript Callbacks
        /// <summary>
        /// Removes itself, then replays the pending state once as a new navigation and clears it.
        /// The status bar is refreshed because the replay may change the module.
        /// </summary>
        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this.webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowser_LoadCompleted);
            if (this.stateForReplayingWhenDoneLoading != null)
            {
                this.stateForReplayingWhenDoneLoading.Replay(this.MainWindow.NavigationService, NavigationMode.New);
                this.stateForReplayingWhenDoneLoading = null;
                UpdateStatusBar();
            }
        }

        #endregion
        #region Javascript Event Handling

        /// <summary>
        /// The word is put into the box with handlers off, so TextChanged does not run a plain
        /// search. The double-click search then uses the CSS class to decide the direction.
        /// </summary>
        private void jsResponder_UserClickedAWord(object sender, UserClickedAWordArgs e)
        {
            this.DisableEventHandling();
            this.SearchBox.Text = e.Word;
            this.EnableEventHandling();
            this.DoDoubleClickSearchAndDrawResults(e.CssClass);
            FocusAndSelectAllOnSearchBox();
        }
        /// <summary>
        /// Finds the term's iterator from the last search, then reads the definition by a 1-based
        /// id: DefinitionID 1 reads mDefinitions[0]. An id that falls outside the list, including
        /// 0, ends in the catch and returns without showing the dialog.
        /// </summary>
        private void jsResponder_UserClickedEditAddition(object sender, UserAdditionArgs e)
        {
            DALNETRADMIterator it = ObneTroSearchFacility.IteratorFromLastSearchForTerm(e.TermID);
            if (it == null)
            {
                throw new Exception("Could not locate the term that is to be deleted.");
            }
            DALNETRATerm term = it.current();
            DALNETRADefinition def;
            try
            {
                def = term.mDefinitions[e.DefinitionID - 1];
            }
            catch (Exception)
            {
                return;
            }
            AddDefinitionPopup defWindow = new AddDefinitionPopup(term, def, it, e, this);
            defWindow.Owner = this.MainWindow;
            defWindow.ShowDialog();
        }
        /// <summary>
        /// Nothing changes unless the user answers Yes. The iterator is checked before deleting,
        /// and the last search is re-run so the page drops the deleted entry.
        /// </summary>
        private void jsResponder_UserClickedDeleteAddition(object sender, UserAdditionArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(Properties.Resources.DeleteEntryDialogContent,
                Properties.Resources.DeleteEntryDialogTitle , MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            DALNETRADMIterator it = ObneTroSearchFacility.IteratorFromLastSearchForTerm(e.TermID);
            if (it == null)
            {
                throw new Exception("Could not locate the term that is to be deleted.");
            }
            if (!it.isDefinitionModifiable(e.DefinitionID))
            {
                // Can't delete.
                return;
            }
            // This call gets DefinitionID as is, while the edit handler subtracts one to index
            // mDefinitions.
            it.deleteDefinition(e.DefinitionID);
            this.DoSearchAndDrawResults(this.stateAtLastSearch);
        }

        /// <summary>
        /// Only classes "w" and "dW" open the menu. "w" maps to the module's search language and
        /// "dW" to its translation language, and the word and language are stored for whichever
        /// menu item is picked next.
        /// </summary>
        private void jsResponder_UserRightClicked(object sender, UserRightClickedArgs e)
        {
            // Right clicking a word (whether in the source or target language) should bring you a menu of options for  you to 
            // do something else to that word.
            
            // If user is not right-clicking on a word
            if (e.CssClass != "w" && e.CssClass != "dW")
            {
                return;
            }

            // Get the dictionary language, which is being right clicked 
            ObneTroState state = CreateStateFromUI();
            DALNETRALanguage dictionaryLanguage = default(DALNETRALanguage);

            if (e.CssClass == "w")
            {
                dictionaryLanguage = state.Module.SearchLanguage;
            }
            else if (e.CssClass == "dW")
            {
                dictionaryLanguage = state.Module.TranslationLanguage;
            }

            // Store the word clikcked on, in case the user selects a menu item
            LastWordRightClickedOn = new KeyValuePair<string, DALNETRALanguage>(e.Word, dictionaryLanguage);

            // A Klingon word gets the dissect label; any other word gets the conjugate label.
            if (dictionaryLanguage == DALNETRALanguage.kULKlingon)
                RightClickConjugateMenuItem.Header = Properties.Resources.RClickMenuDissect;
            else
                RightClickConjugateMenuItem.Header = Properties.Resources.RClickMenuConjugate;

            // Display the context menu
            RightClickMenu.IsOpen = true;
        }
        /// <summary>
        /// Puts the word in the box with handlers off, then opens the matching tool. Klingon words
        /// go to the dissector with no parameters, and other words go to the conjugation tool with
        /// the language as the only parameter. It throws if the tool cannot be opened, then syncs
        /// the toolbox selection.
        /// </summary>
        private void Click_Conjugate(object sender, RoutedEventArgs e)
        {
            DisableEventHandling();
            SearchBox.Text = LastWordRightClickedOn.Key;
            EnableEventHandling();
            if (LastWordRightClickedOn.Value == DALNETRALanguage.kULKlingon)
            {
                bool success = AltaLor.NavigateToToolsHomepage("ULKlingonDissectorAgent", null, null);
                
                if (!success)
                {
                    throw new Exception("Klingon Dissector tool not found");
                }
            }

            else
            {
                List<Object> parameters = new List<Object>();
                parameters.Add(LastWordRightClickedOn.Value);
                bool success = AltaLor.NavigateToToolsHomepage("ULConjugationToolAgent", null, parameters);
                if (!success)
                {
                    throw new Exception("Conjugation tool not found");
                }
            }
            this.MainWindow.syncToolboxSelection();
            e.Handled = true;
        }
        /// <summary>
        /// Passes only the word to the examples tool and throws if the tool cannot be opened.
        /// </summary>
        private void Click_SearchUsageExamples(object sender, RoutedEventArgs e)
        {
            List<Object> parameters = new List<Object>();
            parameters.Add(LastWordRightClickedOn.Key);

            bool success = AltaLor.NavigateToToolsHomepage("ULExamplesToolAgent", null, parameters);

            if (!success)
            {
                throw new Exception("Usage Examples tool not found");
            }
            this.MainWindow.syncToolboxSelection();
            e.Handled = true;
        }

        /// <summary>
        /// Sets the box text silently, but passes only the language to the forums tool.
        /// </summary>
        private void Click_SearchForums(object sender, RoutedEventArgs e)
        {
            DisableEventHandling();
            SearchBox.Text = LastWordRightClickedOn.Key;
            EnableEventHandling();
            List<Object> parameters = new List<Object>();
            parameters.Add(LastWordRightClickedOn.Value);
            bool success = AltaLor.NavigateToToolsHomepage("ULForumsToolAgent", null, parameters);
            if (!success)
            {
                throw new Exception("Discussions tool not found");
            }
            this.MainWindow.syncToolboxSelection();
            e.Handled = true;
        }

        /// <summary>
        /// Passes the word and a module. When the module is reversible and the word came from the
        /// translation side, the reversed module is sent so the word sits on its search side. e may
        /// be null, so the method can also be called directly.
        /// </summary>
        private void Click_AddFlashcard(object sender, RoutedEventArgs e)
        {
            List<Object> parameters = new List<Object>();
            parameters.Add(LastWordRightClickedOn.Key);
            ULModuleInfo mi = this.CreateStateFromUI().Module;

            if (mi.IsReversible)
            {
                if (LastWordRightClickedOn.Value == mi.TranslationLanguage) { mi = mi.CreateReversedModule(); }
            }
            parameters.Add(mi);
            bool success = AltaLor.NavigateToToolsHomepage("MelleTraAgent", null, parameters);
            if (!success)
            {
                throw new Exception("Flashcards tool not found");
            }
            this.MainWindow.syncToolboxSelection();

            if (e != null)
                e.Handled = true;
        }

        #endregion

        #region Utilities
        public void FocusAndSelectAllOnSearchBox()
        {
            SearchBox.Focus();
            SearchBox.SelectAll();
        }
        /// <summary>
        /// Navigation is asynchronous, so callers that need the loaded page hook LoadCompleted.
        /// Each brush is a top-to-bottom gradient, and its two stops at offset 0.5 make a hard
        /// colour edge across the middle.
        /// </summary>
        public void NavigateToWebHome()
        {
            // Load initial web page, and set up action to happen 
            // when it completes.
            Uri uri = new Uri(this.HomePageFullPath);

            // Loads ULToolDictionary.html, or ULToolDictionaryKlingon.html
            this.webBrowser.Navigate(uri);

            if (HomePageFileName == "ULToolDictionaryKlingon.html")
            {
                GradientStopCollection gstops = new GradientStopCollection();
                gstops.Add(new GradientStop(Color.FromRgb(96, 96, 96), 0.0));
                gstops.Add(new GradientStop(Color.FromRgb(59, 59, 59), 0.5));
                gstops.Add(new GradientStop(Color.FromRgb(35, 35, 35), 0.5));
                gstops.Add(new GradientStop(Color.FromRgb(2, 2, 2), 1.0));
                LinearGradientBrush lgb = new LinearGradientBrush(gstops, new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
                testToolChrome.Background = lgb;
            }
            else
            {
                GradientStopCollection gstops = new GradientStopCollection();
                gstops.Add(new GradientStop(Color.FromRgb(84, 132, 205), 0.0));
                gstops.Add(new GradientStop(Color.FromRgb(66, 98, 145), 0.5));
                gstops.Add(new GradientStop(Color.FromRgb(39, 61, 103), 0.5));
                gstops.Add(new GradientStop(Color.FromRgb(0, 92, 174), 1.0));
                LinearGradientBrush lgb = new LinearGradientBrush(gstops, new System.Windows.Point(0, 0), new System.Windows.Point(0, 1));
                testToolChrome.Background = lgb;
            }
        }

        /// <summary>
        /// Makes bindings that use the CultureResourcesProvider resource query it again.
        /// </summary>
        public void RefreshCultureDataProvider()
        {
            ObjectDataProvider dataProvider = this.Resources["CultureResourcesProvider"] as ObjectDataProvider;
            dataProvider.Refresh();
        }
        /// <summary>
        /// Reads the searchBox field, not the property, and indexes Items by SelectedIndex, so the
        /// property must have been read and a module selected; with SelectedIndex -1 the index
        /// fails.
        /// </summary>
        public ObneTroState CreateStateFromUI()
        {
            return new ObneTroState(this.searchBox.Text,
                (ULModuleInfo)this.languageChooser.Items[this.languageChooser.SelectedIndex],
                this.fontSize);
        }

        /// <summary>
        /// Pushes a custom state onto this page's navigation journal, so Back can restore that
        /// search.
        /// </summary>
        public void SaveState(ObneTroState state)
        {
            this.NavigationService.AddBackEntry(state);
        }

        /// <summary>
        /// Change the current dictionary to it's complement.
        /// </summary>
        /// <returns>True if the search directional state was changed</returns>
        public bool ChangeSearchDirection()
        {
            // Searches ItemsSource for the module with the same product and swapped languages:
            // with A→B selected, it picks B→A. It returns false when nothing is selected, the
            // module is not reversible, or no match exists. While handlers are on, the new
            // selection reloads the page and searches again.
            ULModuleInfo moduleInfo = this.languageChooser.SelectedItem as ULModuleInfo;
            if (moduleInfo == null)
                return false;

            if (!moduleInfo.IsReversible)
            {
                return false;
            }

            foreach (ULModuleInfo info in this.languageChooser.ItemsSource)
            {
                if (info.Product == moduleInfo.Product 
                    && info.SearchLanguage == moduleInfo.TranslationLanguage 
                    && info.TranslationLanguage == moduleInfo.SearchLanguage)
                {
                    SelectModuleInLanguageChooser(info);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Update the little 'no registration' icon
        /// </summary>
        public void UpdateStatusBar()
        {
            // show icon

            ULModuleInfo mi = this.languageChooser.SelectedItem as ULModuleInfo;
           
            // Either branch clears the tool's status-bar section first. An unregistered module
            // gets a notice plus the buy button from page resources, and a registered one leaves
            // the section empty.
            if (mi.IsRegistered == false)
            {
                this.MainWindow.ClearToolStatusBarSection();

                StatusBarItem sbi = new StatusBarItem();
                sbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;

                StackPanel sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                TextBlock t = new TextBlock();
                t.VerticalAlignment = VerticalAlignment.Center;

                // -1 shows the expired text and 1 the singular text. Any other count fills the
                // plural format, so 12 gives statusBarPluralText with 12 inserted.
                int daysLeft = (this.languageChooser.SelectedItem as ULModuleInfo).DaysLeft;
                if (daysLeft == -1)
                {
                    t.Text = Properties.Resources.statusBarExpiredText;
                }
                else if (daysLeft == 1)
                {
                    t.Text = Properties.Resources.statusBarSingluarText;
                }
                else
                {
                    t.Text = String.Format(Properties.Resources.statusBarPluralText,
                        daysLeft);
                }

                sp.Children.Add(t);
                // Click is subscribed again on every rebuild.
                Button b = this.Resources["statusBarBuyButton"] as Button;
                b.Click += new RoutedEventHandler(buyButton_Click);
                sp.Children.Add(b);
                sbi.Content = sp;
                this.MainWindow.AddItemToStatusBar(sbi);
                return;
            }

            this.MainWindow.ClearToolStatusBarSection();
            
        }

        /// <summary>
        /// Keeps the swap button in step with the chosen module's reversibility. Setting
        /// SelectedItem fires the selection-changed handler only while event handling is on.
        /// </summary>
        public void SelectModuleInLanguageChooser(ULModuleInfo mi)
        {
            this.languageChooser.SelectedItem = mi;

            // disable buttons if the current module is unreversed
            if (mi.IsReversible)
            {
                swapLanguagesButton.IsEnabled = true;
            }
            else
            {
                swapLanguagesButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// The index advances while it is below Count - 1, and the last item wraps to 0.
        /// </summary>
        public void SelectNextModuleInLanguageChooser()
        {
            // With three modules, index 0 moves to 1 and index 2 moves back to 0.
            if (this.languageChooser.SelectedIndex < this.languageChooser.Items.Count - 1)
            {
                this.languageChooser.SelectedIndex += 1;
            }
            else
            {
                this.languageChooser.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Unlike DoSearchAndDrawResults there is no empty-text check here, and the expired check
        /// still comes first.
        /// </summary>
        public void DoDoubleClickSearchAndDrawResults(String cssClass)
        {
            ObneTroState state = CreateStateFromUI();
            // An expired module shows the page's expiry message instead of results, with the store
            // product code for buying.
            if (state.Module.IsExpired)
            {
                webBrowser.InvokeScript("displayExpirationMessage", 
                    AltaLor.HtmlForExpiredReminderPage(state.Module.NonDirectionalDisplayText, (this.languageChooser.SelectedItem as ULModuleInfo).StoreProductCode()));
                return;

            }
            string mainBlock = null, seeAlsoBlock = null;

            // Becomes true only when the reversed module returned at least one main-block result.
            bool direcationWasReversed = false;     // true if top half was a valid dictionary, and this one wasn't.
            ULModuleInfo reversedModule = null;
            // "dW" marks a word from the translation side. The reversed module is tried first, and
            // the direction only flips when that search returns at least one main-block result;
            // otherwise the word is looked up in the current module.
            if (cssClass == "dW")
            {
                //check if the module can be reverse. If it cannot be reversed, then proceed to do search without flipping the dictionary
                if (state.Module.IsReversible)
                {
                    // Uses the same search arguments as the other calls, but with the reversed
                    // module.
                    reversedModule = state.Module.CreateReversedModule();
                    int mainBlockCount = ObneTroSearchFacility.performSearch(state.SearchText,
                                                                            reversedModule,
                                                                            null,
                                                                            80,
                                                                            5,
                                                                            true,
                                                                            true,
                                                                            out mainBlock,
                                                                            out seeAlsoBlock);
                    // If the reversed search finds nothing, it searches the current module again,
                    // so the first search's output is overwritten. A word from the translation
                    // side found only in the current direction stays there.
                    if (mainBlockCount > 0)
                        direcationWasReversed = true;
                    else
                        ObneTroSearchFacility.performSearch(state.SearchText, state.Module, null, 80, 5, true, true, out mainBlock, out seeAlsoBlock);
                }
                else
                {
                    ObneTroSearchFacility.performSearch(state.SearchText,
                                                        state.Module,
                                                        null,
                                                        80,
                                                        5,
                                                        true,
                                                        true,
                                                        out mainBlock,
                                                        out seeAlsoBlock);
                }
            }
            else
            {
                ObneTroSearchFacility.performSearch(state.SearchText,
                                                                state.Module,
                                                                null,
                                                                80,
                                                                5,
                                                                true,
                                                                true,
                                                                out mainBlock,
                                                                out seeAlsoBlock);
            }
            // The state now records the reversed module. The chooser is flipped with handlers off,
            // so its selection change does not reload the page and erase the results just drawn.
            if (direcationWasReversed)
            {
                state.Module = reversedModule;
                DrawResults(mainBlock, seeAlsoBlock);
                this.DisableEventHandling();
                this.ChangeSearchDirection();
                this.EnableEventHandling();
            }
            else
            {
                DrawResults(mainBlock, seeAlsoBlock);
            }
            // Checked against the old stateAtLastSearch before that field is replaced.
            SaveStateIfNecessary(state);
            this.stateAtLastSearch = state;

            // Focus is set only when the box lacks it or during a replay. Selecting all while the
            // user types would make the next key replace the typed text.
            if (!this.searchBox.IsFocused || state.IsCurrentlyReplaying)
            {
                this.FocusAndSelectAllOnSearchBox();
            }

            state.Module.UseThisModule();
        }

        /// <summary>
        /// Expired modules are checked before empty text, so an expired module shows its message
        /// even with an empty box. Empty text returns without drawing or changing
        /// stateAtLastSearch.
        /// </summary>
        public void DoSearchAndDrawResults(ObneTroState state)
        {
            if (state.Module.IsExpired)
            {
                webBrowser.InvokeScript("displayExpirationMessage", 
                    AltaLor.HtmlForExpiredReminderPage(state.Module.NonDirectionalDisplayText, (this.languageChooser.SelectedItem as ULModuleInfo).StoreProductCode()));
                return;

            }

            if (String.IsNullOrEmpty(state.SearchText))
            {
                return;
            }
            string mainBlock = null, seeAlsoBlock = null;
            ObneTroSearchFacility.performSearch(state.SearchText,
                                                                state.Module,
                                                                null,
                                                                80,
                                                                5,
                                                                true,
                                                                true,
                                                                out mainBlock,
                                                                out seeAlsoBlock);
            DrawResults(mainBlock, seeAlsoBlock);

            // Compares the new state with the previous search before that search is replaced
            // below.
            SaveStateIfNecessary(state);
            this.stateAtLastSearch = state;

            if (!this.searchBox.IsFocused || state.IsCurrentlyReplaying)
            {
                this.FocusAndSelectAllOnSearchBox();
            }

            // Marks the module as used after each search that draws results.
            state.Module.UseThisModule();
        }
        /// <summary>
        /// Saves the previous search, not the new one, and never during a replay or before the
        /// first search. Take a previous search of "cla": "clas" is +1 with the prefix kept, so it
        /// counts as tapping and is not saved. "cl" is -1 and counts as deleting, also not saved.
        /// "cat" to "dog" differs in 0 characters and so counts as neither, and "class" to "cl"
        /// drops 3. Both save the earlier text, and so does a change of module.
        /// </summary>
        protected void SaveStateIfNecessary(ObneTroState state)
        {
            bool saveState = false;
            if (this.stateAtLastSearch != null && !state.IsCurrentlyReplaying)
            {
                int diffInLength = state.SearchText.Length - this.stateAtLastSearch.SearchText.Length;

                // We won't save build up states. For example if you type "class" we want to save state if the 
                // user hits the back button, we'll take him to "cla".
                //
                // We want to save state:
                // 1. When the user deletes a big blobs of text. Say you type enough for the result to display, then start 
                // doing searches back to square one, so the user ends up with as empty box, but the results from the first 
                // search are displayed.  
                // 2. When you're changing dictionaries.
                //
                // We won't save state
                // 1. When you're tapping keys
                // 2. Deleting backwards
                bool searchTextDidChange = state.SearchText != this.stateAtLastSearch.SearchText;
                bool searchTextIsTapping = false;
                bool searchTextIsDeleting = false;
                bool searchTextIsNotBasedOnPrior = false;
                if (searchTextDidChange)
                {
                    searchTextIsTapping = diffInLength == +1
                        && state.SearchText.StartsWith(this.stateAtLastSearch.SearchText);

                    searchTextIsDeleting = diffInLength == -1
                        && this.stateAtLastSearch.SearchText.StartsWith(state.SearchText);

                    searchTextIsNotBasedOnPrior = !(searchTextIsTapping || searchTextIsDeleting);
                }
                // True only when the new text is empty and the previous was not.
                bool blankSearch = state.SearchText.Length == 0 && this.stateAtLastSearch.SearchText.Length != 0;
                bool differentModule = (state.Module != this.stateAtLastSearch.Module);

                // Any one of the three conditions is enough to push the previous state to the back
                // stack.
                saveState = blankSearch || differentModule || searchTextIsNotBasedOnPrior;

            }

            if (saveState)
                this.SaveState(this.stateAtLastSearch);
        }

        /// <summary>
        /// Null blocks become empty strings, so the page's update functions always get a string and
        /// clear their area when there is nothing to show.
        /// </summary>
        protected void DrawResults(string resultXHtml, string seeAlsoXHtml)
        {
            if (resultXHtml == null)
                resultXHtml = "";
            if (seeAlsoXHtml == null)
                seeAlsoXHtml = "";

            webBrowser.InvokeScript("didUpdateResult", resultXHtml);
            webBrowser.InvokeScript("didUpdateSeeAlso", seeAlsoXHtml);
        }

        #endregion

        #region IProvideCustomContentState protocol methods

        // NOTE this is called before save state.  So it's incorrect 
        // to snag the UI and pass it around.  Use stateAtLastSearch
        public CustomContentState GetContentState()
        {
            // When the page is left, the navigation journal stores what was last searched, not the
            // UI's current contents. Before any search, it falls back to a state built from the
            // UI.
            if (this.stateAtLastSearch == null)
                return CreateStateFromUI();
            else
                return this.stateAtLastSearch;
        }

        #endregion


    }


}

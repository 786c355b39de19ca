/*
 * Shows a local HTML examples page in a WebBrowser next to a language chooser, and adds keyboard
 * shortcuts to the main window: Ctrl+M moves to the next chooser entry and Ctrl+H reloads the page
 * to give it keyboard focus. EnableEventHandling and DisableEventHandling attach and detach the
 * browser, language-change and shortcut hooks, and calls to them are paired around programmatic
 * changes. When the main window navigates away the page detaches itself and re-enables the search
 * box; when it arrives it clears and disables the search box and, if no journal state is being
 * restored, waits for the first load to replay state given to its constructor. The browser stays
 * on the examples page, and any other target is opened in the external browser. The script object
 * lets the page read the selected language and the search string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;

using DALNETRA;
using raltetia;
using raltetia.Tools;

namespace ULExamplesTool
{
    /// <summary>
    /// Interaction logic for ULExamplesToolHomePage.xaml
    /// </summary>    

    public partial class ULExamplesToolHomePage
        : Page, IProvideCustomContentState
    {
        /// <summary>
        /// The commands are static and shared, but each instance makes its own input and command
        /// bindings, and those are added to and removed from the main window.
        /// </summary>
        public static RoutedCommand changeDictionaryRoutedCommand = new RoutedCommand();
        public static RoutedCommand webBrowserFocusRoutedCommand = new RoutedCommand();

        protected InputBinding changeDictionaryInputBinding;
        protected CommandBinding changeDictionaryCommandBinding;

        protected InputBinding webBrowserFocusInputBinding;
        protected CommandBinding webBrowserFocusCommandBinding;

        /// <summary>
        /// Set only by the state constructor, replayed once in webBrowser_LoadCompleted, then
        /// cleared.
        /// </summary>
        private ULExamplesToolState stateForReplayingWhenDoneLoading;

        // Doesn't matter when you do this lazy since UL Windows 
        // .Current.MainWindow.Content is set on app init
        protected TextBox searchBox;
        protected MainForm mainWindow;

        public string SearchString { get; set; }

        public TextBox SearchBox
        {
            get
            {
                // Uses the mainWindow field, which is filled the first time the MainWindow
                // property is read; the constructor does that when it subscribes to Navigating,
                // before any use of SearchBox.
                if (searchBox == null)
                {
                    searchBox = mainWindow.FindResource("searchBox") as TextBox;
                }

                return searchBox;
            }
        }

        public MainForm MainWindow
        {
            get
            {
                // Cached after the first read, so later changes to Application.Current.MainWindow
                // are not seen.
                if (mainWindow == null)
                {
                    mainWindow = Application.Current.MainWindow as MainForm;
                }
                return mainWindow;
            }
        }

        /// <summary>
        /// File name of the web content being used in the WebBrowser
        /// </summary>
        public string HomePageFileName
        {
            get
            {
                // Path.Combine with one argument returns that argument unchanged.
                return Path.Combine("ULToolWebUsageExamples.html");
            }
        }

        /// <summary>
        /// Full path to the web content being used in the WebBrowser
        /// </summary>
        public string HomePageFullPath
        {
            get
            {
                return Path.Combine(AltaLor.WebHomeDirectoryPath, HomePageFileName);
            }
        }

        public DALNETRALanguage SelectedLanguage
        {
            get
            {
                // Requires a selected item; unboxing a null SelectedItem into the KeyValuePair
                // throws. PopulateLanguageMenu always selects index 0.
                return ((KeyValuePair<DALNETRALanguage, String>)languageChooser.SelectedItem).Key;
            }
            set
            {
                // Linear scan by key; if no entry matches, the selection stays as it was.
                foreach (KeyValuePair<DALNETRALanguage, String> item in languageChooser.ItemsSource)
                {
                    if (item.Key == value)
                    {
                        languageChooser.SelectedItem = item;
                    }
                }
            }
        }

        /// <summary>
        /// Creates an instance of ULExamplesToolHomePage, but does not support passing in state
        /// or replaying it after loading.
        /// </summary>
        public ULExamplesToolHomePage()
        {
            // InitializeComponent must run first, because the chooser, the browser and the page
            // resources used below are created by it.
            InitializeComponent();

            PopulateLanguageMenu();

            changeDictionaryInputBinding = new InputBinding(changeDictionaryRoutedCommand, new KeyGesture(Key.M, ModifierKeys.Control));
            changeDictionaryCommandBinding = new CommandBinding(changeDictionaryRoutedCommand);
            changeDictionaryCommandBinding.Executed += changeDictionaryCommandBinding_Executed;

            webBrowserFocusInputBinding = new InputBinding(webBrowserFocusRoutedCommand,
                new KeyGesture(Key.H, ModifierKeys.Control));

            webBrowserFocusCommandBinding = new CommandBinding(webBrowserFocusRoutedCommand);
            webBrowserFocusCommandBinding.Executed += webBrowserFocusCommandBinding_Executed;

            // jsResponder is a field initializer, so it already exists when the constructor body
            // runs.
            webBrowser.ObjectForScripting = jsResponder;
            // Navigating on the main window is attached here only, not in EnableEventHandling, so
            // it survives Disable/Enable pairs and is removed only when the window navigates away
            // from this page.
            MainWindow.Navigating += mainWindow_Navigating;

            // Navigates the browser to the home file and refreshes the culture provider; it throws
            // if the host culture is not supported, which ends construction.
            ToolCultureResources.UpdateToolsCulture(this);

            EnableEventHandling();
        }

        protected ULExamplesToolJSResponder jsResponder = new ULExamplesToolJSResponder();

        public ULExamplesToolHomePage(ULExamplesToolState state) : this()
        {
            // this() has already run the full setup, so the state is stored only for replay after
            // the browser's first load.
            stateForReplayingWhenDoneLoading = state;
        }

        public ULExamplesToolHomePage(String searchWord) : this()
        {
            this.SearchString = searchWord;
        }

        /// <summary>
        /// Ten fixed entries with English at index 0; their order defines the indices saved in
        /// ULExamplesToolState and cycled by Ctrl+M.
        /// </summary>
        protected void PopulateLanguageMenu()
        {
            ObservableCollection<KeyValuePair<DALNETRALanguage, String>> languageChooserSource = new ObservableCollection<KeyValuePair<DALNETRALanguage, String>>();

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULEnglish.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULAmericanEnglish, DALNETRALanguage.kULAmericanEnglish.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULSpanish, DALNETRALanguage.kULSpanish.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULFrench, DALNETRALanguage.kULFrench.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULItalian, DALNETRALanguage.kULItalian.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULPortuguese, DALNETRALanguage.kULPortuguese.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULJapanese, DALNETRALanguage.kULJapanese.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULKorean, DALNETRALanguage.kULKorean.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULRussian, DALNETRALanguage.kULRussian.GetDisplayableName()));

            languageChooserSource.Add(new KeyValuePair<DALNETRALanguage, String>(DALNETRALanguage.kULGerman, DALNETRALanguage.kULGerman.GetDisplayableName()));

            languageChooser.ItemsSource = languageChooserSource;

            if (languageChooser.Items.Count > 0)
            {
                languageChooser.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Each call adds one more subscription and binding, so it must be paired with
        /// DisableEventHandling; the language-change handler and Replay follow that pattern.
        /// </summary>
        public void EnableEventHandling()
        {
            webBrowser.Navigating += webBrowser_Navigating;
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange += EventCoordinatior_InterfaceLanguageDidChange;
            MainWindow.InputBindings.Add(changeDictionaryInputBinding);
            MainWindow.CommandBindings.Add(changeDictionaryCommandBinding);

            MainWindow.InputBindings.Add(webBrowserFocusInputBinding);
            MainWindow.CommandBindings.Add(webBrowserFocusCommandBinding);
        }

        public void DisableEventHandling()
        {
            webBrowser.Navigating -= webBrowser_Navigating;
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange -= EventCoordinatior_InterfaceLanguageDidChange;
            MainWindow.InputBindings.Remove(changeDictionaryInputBinding);
            MainWindow.CommandBindings.Remove(changeDictionaryCommandBinding);

            MainWindow.InputBindings.Remove(webBrowserFocusInputBinding);
            MainWindow.CommandBindings.Remove(webBrowserFocusCommandBinding);
        }

        void webBrowserFocusCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Giving the Internet Explorer ActiveX component back focus

            var doc = webBrowser.Document;
            // With no document loaded there is nothing to focus, and the shortcut does nothing.
            if (doc != null)
            {
                webBrowser.LoadCompleted += webBrowserFocus_LoadCompleted;
                var destination = webBrowser.Source;
                webBrowser.Navigate(destination);
            }
        }

        /// <summary>
        /// A one-shot handler: it unsubscribes first, then tabs into the reloaded browser so focus
        /// lands on its first element.
        /// </summary>
        void webBrowserFocus_LoadCompleted(object sender, NavigationEventArgs e)
        {
            webBrowser.LoadCompleted -= webBrowserFocus_LoadCompleted;

            IKeyboardInputSink inputSink = webBrowser;

            inputSink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }

        public void changeDictionaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectNextModuleInLanguageChooser();
        }

        void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            DisableEventHandling();

            // The key must be read before ItemsSource is cleared, because clearing drops the
            // selection.
            DALNETRALanguage selectedLanguage = SelectedLanguage;

            languageChooser.ItemsSource = null;
            // Rebuilding re-queries GetDisplayableName so the labels follow the new interface
            // language; the old key is then selected again.
            PopulateLanguageMenu();

            SelectedLanguage = selectedLanguage;

            EnableEventHandling();
        }

        void mainWindow_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Leaving this page: every hook is removed, including LoadCompleted and the main
            // window's Navigating, and the shared search box is handed back enabled.
            if (e.Content != this)
            {
                DisableEventHandling();
                webBrowser.LoadCompleted -= webBrowser_LoadCompleted;
                MainWindow.Navigating -= mainWindow_Navigating;

                SearchBox.IsEnabled = true;

                return;
            }

            DisableEventHandling();
            // Clearing the shared search box is wrapped in Disable/Enable so the hooks are off
            // while its text changes.
            SearchBox.Text = "";
            EnableEventHandling();

            SearchBox.IsEnabled = false;

            // A non-null content state means the journal is restoring this page, so the
            // load-completed replay and focus step is skipped.
            if (e.TargetContentState == null)
            {
                webBrowser.LoadCompleted += webBrowser_LoadCompleted;
            }
        }

        void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            webBrowser.LoadCompleted -= webBrowser_LoadCompleted;

            // Replays the constructor's state once with NavigationMode.New and then clears it; the
            // browser gets focus whether or not there was state.
            if (stateForReplayingWhenDoneLoading != null)
            {
                stateForReplayingWhenDoneLoading.Replay(MainWindow.NavigationService, NavigationMode.New);
                stateForReplayingWhenDoneLoading = null;
            }
            webBrowser.Focus();
        }

        void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //check if it's the file we want to navigate to
            String OriginalPath = e.Uri.OriginalString;
            String FileName = Path.GetFileName(e.Uri.AbsolutePath);
            // Only the file name is checked: a navigation to a file named
            // ULToolWebUsageExamples.html stays, while one ending in index.html is cancelled and
            // its original string is opened in the external browser.
            bool legitFile = FileName.Contains("ULToolWebUsageExamples");
            if (legitFile == false)
            {
                e.Cancel = true;
                AltaLor.LaunchExternalWebBrowser(OriginalPath);
            }
        }

        public void NavigateToWebHome()
        {
            webBrowser.Navigate(new Uri(HomePageFullPath));
        }

        public void RefreshCultureDataProvider()
        {
            var provider = this.Resources["CultureResourcesProvider"] as ObjectDataProvider;

            // Refresh makes bindings re-query the provider, so text bound to it picks up the newly
            // set resource culture.
            provider.Refresh();
        }

        public void SelectModuleInLanguageChooser(int index)
        {
            languageChooser.SelectedIndex = index;
        }

        public void SelectNextModuleInLanguageChooser()
        {
            // Wraps around: with ten entries, index 3 goes to 4 and index 9 goes back to 0; an
            // index of -1 becomes 0.
            if (languageChooser.SelectedIndex < languageChooser.Items.Count - 1)
            {
                languageChooser.SelectedIndex += 1;
                return;
            }

            languageChooser.SelectedIndex = 0;
        }

        public CustomContentState GetContentState()
        {
            // Called by navigation when the journal records this page; only the chooser index is
            // stored.
            var state = new ULExamplesToolState(languageChooser.SelectedIndex);
            return state;
        }
    }
}

/*
 * Hosts the translation web page in a WebBrowser control beside a chooser of language-pair
 * dictionaries, which the page's script reads through jsResponder. Construction fills the chooser
 * and builds the Ctrl+M (next dictionary) and Ctrl+H (refocus browser) bindings. It then hooks the
 * main window's Navigating event, loads the web home through UpdateToolsCulture and attaches
 * handlers. EnableEventHandling and DisableEventHandling must be called in pairs, because each
 * Enable adds the bindings and subscribes the handlers once more. On navigating away the page
 * detaches everything. On a first arrival it waits for LoadCompleted to replay any saved state and
 * focus the browser.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Interop;

using Microsoft.Win32;

using DALNETRA;

using raltetia;
using raltetia.Tools;

namespace ULTranslateTool
{
    public partial class ULTranslateToolHomePage : System.Windows.Controls.Page, IProvideCustomContentState
    {
        // Keyboard shortcuts for the tool
        public static RoutedCommand changeDictionaryRoutedCommand = new RoutedCommand();
        public static RoutedCommand webBrowserFocusRoutedCommand = new RoutedCommand();

        protected InputBinding changeDictionaryInputBinding = null;
        protected CommandBinding changeDictionaryCommandBinding = null;
        protected InputBinding webBrowserFocusInputBinding = null;
        protected CommandBinding webBrowserFocusCommandBinding = null;

        /// <summary>
        /// Set only by the state-taking constructor and cleared after its single replay in
        /// webBrowser_LoadCompleted.
        /// </summary>
        private ULTranslateToolState stateForReplayingWhenDoneLoading;  // State to replay when the WebBrowser control is done loading.

        protected System.Windows.Controls.TextBox searchBox;
        public System.Windows.Controls.TextBox SearchBox
        {
            get
            {
                if (searchBox == null)
                {
                    // Reads the mainWindow field rather than the MainWindow property, so this
                    // relies on MainWindow having been read already, which the constructor does. A
                    // null lookup result is retried on the next read.
                    searchBox = mainWindow.FindResource("searchBox") as System.Windows.Controls.TextBox;
                }
                return searchBox;
            }
        }

        protected ULTranslateToolJSResponder jsResponder = new ULTranslateToolJSResponder();

        protected MainForm mainWindow;
        public MainForm MainWindow
        {
            get
            {
                if (mainWindow == null)
                {
                    // Cached after the first read; stays null if the application's main window is
                    // not a MainForm.
                    mainWindow = Application.Current.MainWindow as MainForm;
                }
                return mainWindow;
            }
        }

        public string HomePageFileName
        {
            get
            {
                return "ULToolWebTranslation.html";
            }
        }

        public string HomePageFullPath
        {
            get
            {
                // The file name combined here is also what webBrowser_Navigating checks to keep
                // navigation inside the control.
                return System.IO.Path.Combine(AltaLor.WebHomeDirectoryPath, this.HomePageFileName);
            }
        }

        /**
         *  ULTranslateToolHomePage constructor
         *  ------------------------------------------------------------------
         */

        public ULTranslateToolHomePage()
        {
            InitializeComponent();

            PopulateLanguageMenu();

            // Set up keyboard shortcuts
            changeDictionaryInputBinding = new InputBinding(changeDictionaryRoutedCommand, new KeyGesture(Key.M, ModifierKeys.Control));
            changeDictionaryCommandBinding = new CommandBinding(changeDictionaryRoutedCommand);
            changeDictionaryCommandBinding.Executed += new ExecutedRoutedEventHandler(changeDictionaryCommandBinding_Executed);

            webBrowserFocusInputBinding = new InputBinding(webBrowserFocusRoutedCommand, new KeyGesture(Key.H, ModifierKeys.Control));
            webBrowserFocusCommandBinding = new CommandBinding(webBrowserFocusRoutedCommand);
            webBrowserFocusCommandBinding.Executed += new ExecutedRoutedEventHandler(webBrowserFocusCommandBinding_Executed);

            // Script in the loaded HTML reaches jsResponder's public methods through
            // window.external.
            webBrowser.ObjectForScripting = jsResponder;

            // This subscription is removed only when mainWindow_Navigating sees navigation to
            // other content.
            MainWindow.Navigating += new NavigatingCancelEventHandler(mainWindow_Navigating);

            // Navigates the browser to the web home and refreshes culture data; if the host
            // culture is not supported this throws and the page is not constructed.
            ToolCultureResources.UpdateToolsCulture(this);

            EnableEventHandling();
        }

        public ULTranslateToolHomePage(ULTranslateToolState state) : this()
        {
            // The chained constructor runs first, so the state is stored after navigation has
            // started and is consumed by webBrowser_LoadCompleted.
            stateForReplayingWhenDoneLoading = state;
        }

        protected void PopulateLanguageMenu()
        {
            // Entries are added as forward/reversed pairs, so each even index holds a pair's
            // forward entry and the next odd index its reverse. This order fixes what a saved
            // ULTranslateToolState index restores, so reordering changes the restored selection.
            ObservableCollection<ULModuleInfo> moduleInfos = new ObservableCollection<ULModuleInfo>();

            // English
            ULModuleInfo EnglishFrench = new ULModuleInfo(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULFrench, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo FrenchEnglish = EnglishFrench.CreateReversedModule();
            moduleInfos.Add(EnglishFrench);
            moduleInfos.Add(FrenchEnglish);

            ULModuleInfo EnglishItalian = new ULModuleInfo(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULItalian, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo ItalianEnglish = EnglishItalian.CreateReversedModule();
            moduleInfos.Add(EnglishItalian);
            moduleInfos.Add(ItalianEnglish);

            ULModuleInfo EnglishSpanish = new ULModuleInfo(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULSpanish, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo SpanishEnglish = EnglishSpanish.CreateReversedModule();
            moduleInfos.Add(EnglishSpanish);
            moduleInfos.Add(SpanishEnglish);

            ULModuleInfo EnglishDutch = new ULModuleInfo(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULDutch, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo DutchEnglish = EnglishDutch.CreateReversedModule();
            moduleInfos.Add(EnglishDutch);
            moduleInfos.Add(DutchEnglish);

            ULModuleInfo EnglishGerman = new ULModuleInfo(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULGerman, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo GermanEnglish = EnglishGerman.CreateReversedModule();
            moduleInfos.Add(EnglishGerman);
            moduleInfos.Add(GermanEnglish);

            // French
            ULModuleInfo FrenchGerman = new ULModuleInfo(DALNETRALanguage.kULFrench, DALNETRALanguage.kULGerman, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo GermanFrench = FrenchGerman.CreateReversedModule();
            moduleInfos.Add(FrenchGerman);
            moduleInfos.Add(GermanFrench);

            ULModuleInfo FrenchSpanish = new ULModuleInfo(DALNETRALanguage.kULFrench, DALNETRALanguage.kULSpanish, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo SpanishFrench = FrenchSpanish.CreateReversedModule();
            moduleInfos.Add(FrenchSpanish);
            moduleInfos.Add(SpanishFrench);

            ULModuleInfo FrenchItalian = new ULModuleInfo(DALNETRALanguage.kULFrench, DALNETRALanguage.kULItalian, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo ItalianFrench = FrenchItalian.CreateReversedModule();
            moduleInfos.Add(FrenchItalian);
            moduleInfos.Add(ItalianFrench);

            // Italian
            ULModuleInfo ItalianGerman = new ULModuleInfo(DALNETRALanguage.kULItalian, DALNETRALanguage.kULGerman, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo GermanItalian = ItalianGerman.CreateReversedModule();
            moduleInfos.Add(ItalianGerman);
            moduleInfos.Add(GermanItalian);

            // Dutch
            ULModuleInfo DutchGerman = new ULModuleInfo(DALNETRALanguage.kULDutch, DALNETRALanguage.kULGerman, DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo GermanDutch = DutchGerman.CreateReversedModule();
            moduleInfos.Add(DutchGerman);
            moduleInfos.Add(GermanDutch);

            // Special case: UK English-International English
            ULModuleInfo UKEnglishIEnglish = new ULModuleInfo(DALNETRALanguage.kULBritishEnglish, DALNETRALanguage.kULEnglish,
                DALNETRAProduct.kULValdavanProduct);
            ULModuleInfo IEnglishUKEnglish = UKEnglishIEnglish.CreateReversedModule();
            moduleInfos.Add(UKEnglishIEnglish);
            moduleInfos.Add(IEnglishUKEnglish);

            // A fresh collection is assigned on every call; the language-change handler clears
            // ItemsSource first and then reselects the prior item.
            languageChooser.ItemsSource = moduleInfos;

            // Defaults
            if (languageChooser.Items.Count > 0)
            {
                // The list above always has 22 entries, so the first pair built, English with
                // French, is selected by default.
                languageChooser.SelectedIndex = 0;
            }
        }

        public void EnableEventHandling()
        {
            // Each call adds one more subscription and one more copy of each binding, which is why
            // calls are paired with DisableEventHandling.
            this.webBrowser.Navigating += new NavigatingCancelEventHandler(this.webBrowser_Navigating);

            AltaLor.EventCoordinatior.InterfaceLanguageDidChange +=
                new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);

            // The bindings live on the main window, so the shortcuts work wherever focus is while
            // this page is shown.
            MainWindow.InputBindings.Add(changeDictionaryInputBinding);
            MainWindow.CommandBindings.Add(changeDictionaryCommandBinding);

            MainWindow.InputBindings.Add(webBrowserFocusInputBinding);
            MainWindow.CommandBindings.Add(webBrowserFocusCommandBinding);
        }

        public void DisableEventHandling()
        {
            // Removing with a new delegate instance works because delegates with the same target
            // and method compare equal.
            this.webBrowser.Navigating -= new NavigatingCancelEventHandler(this.webBrowser_Navigating);

            AltaLor.EventCoordinatior.InterfaceLanguageDidChange -=
                new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);

            MainWindow.InputBindings.Remove(changeDictionaryInputBinding);
            MainWindow.CommandBindings.Remove(changeDictionaryCommandBinding);

            MainWindow.InputBindings.Remove(webBrowserFocusInputBinding);
            MainWindow.CommandBindings.Remove(webBrowserFocusCommandBinding);
        }

        private void webBrowserFocusCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Refocus works by reloading the current URI and tabbing into the browser once loading
            // completes; nothing happens while no document is loaded.
            object htmldDoc = webBrowser.Document;
            if (htmldDoc != null)
            {
                webBrowser.LoadCompleted += new LoadCompletedEventHandler(webBrowserFocus_LoadCompleted);
                Uri currentUri = webBrowser.Source;
                webBrowser.Navigate(currentUri);
            }
        }

        void webBrowserFocus_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Unsubscribes first so later loads, such as a web-home reload, do not steal focus
            // again.
            webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowserFocus_LoadCompleted);
            IKeyboardInputSink sink = webBrowser;
            // TabInto with First moves keyboard focus to the first focusable element of the hosted
            // document.
            sink.TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }

        public void changeDictionaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectNextModuleInLanguageChooser();
        }

        private void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            // Handlers are detached while the chooser is rebuilt and re-attached at the end,
            // leaving exactly one set. Reselection sets the old instance against freshly built
            // ones, so whether it sticks depends on how ULModuleInfo compares.
            DisableEventHandling();
            // Repopulate menu
            ULModuleInfo selected = languageChooser.SelectedItem as ULModuleInfo;
            languageChooser.ItemsSource = null;
            PopulateLanguageMenu();
            if (selected != null)
            {
                SelectModuleInLanguageChooser(selected);
            }
            EnableEventHandling();
        }

        void mainWindow_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Check if we're navigating away...
            if (e.Content != this)
            {
                DisableEventHandling();
                webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowser_LoadCompleted);
                MainWindow.Navigating -= new NavigatingCancelEventHandler(mainWindow_Navigating);
                SearchBox.IsEnabled = true;
                return;
            }

            // Arriving at this page: the search box is cleared with handlers detached, then
            // disabled while the tool is shown.
            DisableEventHandling();
            SearchBox.Text = "";
            EnableEventHandling();
            SearchBox.IsEnabled = false;

            // No journal state is being restored, so the one-shot load handler below will replay
            // any constructor-supplied state.
            if (e.TargetContentState == null)
            {
                // We're going here for the first time
                webBrowser.LoadCompleted += new LoadCompletedEventHandler(webBrowser_LoadCompleted);
            }
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // One-shot: removed first so later loads do not replay or refocus.
            webBrowser.LoadCompleted -= new LoadCompletedEventHandler(webBrowser_LoadCompleted);

            if (stateForReplayingWhenDoneLoading != null)
            {
                // Replay takes its already-loaded branch when the toolbox selection is this tool's
                // agent, and sets the saved index on this page.
                stateForReplayingWhenDoneLoading.Replay(MainWindow.NavigationService, NavigationMode.New);
                stateForReplayingWhenDoneLoading = null;    // Don't replay it any more!
            }

            webBrowser.Focus();
        }

        private void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Any target whose file name lacks "ULToolWebTranslation" is cancelled and opened
            // externally. For example, "help.html" leaves the control, while
            // "ULToolWebTranslation.html" loads inside it; query and fragment are not part of
            // AbsolutePath.
            if (!System.IO.Path.GetFileName(e.Uri.AbsolutePath).Contains("ULToolWebTranslation"))
            {
                e.Cancel = true;
                AltaLor.LaunchExternalWebBrowser(e.Uri.OriginalString);
            }
        }

        public void NavigateToWebHome()
        {
            Uri webHomeUri = new Uri(this.HomePageFullPath);
            webBrowser.Navigate(webHomeUri);
        }

        /// <summary>
        /// Refresh makes the page's ObjectDataProvider re-run its query, so bindings to it re-read
        /// strings in the new Resources.Culture.
        /// </summary>
        public void RefreshCultureDataProvider()
        {
            (this.Resources["CultureResourcesProvider"] as ObjectDataProvider).Refresh();
        }

        public void SelectModuleInLanguageChooser(ULModuleInfo mi)
        {
            languageChooser.SelectedItem = mi;
        }

        public void SelectModuleInLanguageChooser(int index)
        {
            languageChooser.SelectedIndex = index;
        }

        public void SelectNextModuleInLanguageChooser()
        {
            // Wraps around: with 22 entries, index 21 goes to 0, and index -1 (no selection) also
            // goes to 0.
            if (languageChooser.SelectedIndex < (languageChooser.Items.Count - 1))
            {
                languageChooser.SelectedIndex = languageChooser.SelectedIndex + 1;
            }
            else
            {
                languageChooser.SelectedIndex = 0;
            }
        }

        public CustomContentState GetContentState()
        {
            // Same index-only snapshot as the agent's; the navigation journal asks for it through
            // IProvideCustomContentState.
            return new ULTranslateToolState(languageChooser.SelectedIndex);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Xml;
using DALNETRA;
using raltetia;
using raltetia.Tools;
using ULConjugationTool.Properties;
using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using TextBox = System.Windows.Controls.TextBox;

namespace ULConjugationTool
{
    /// <summary>
    /// ULConjugationToolHomePage is a custom WPF page for displaying the conjugation tool's home page. The HTML page takes
    /// arguments based on the text content of the searchBox and the currently selected language, and calls scripting functions in the HTML's script 
    /// in order display results.
    /// </summary>
	public partial class ULConjugationToolHomePage : Page, IProvideCustomContentState
    {
        #region constants
        /// <summary>
        /// Separator that getConjugationDisplayText puts between the person label and the
        /// conjugated form; HtmlForInfinitive turns each one into a boundary between a definition
        /// term and its description, so the same character must be used on both sides.
        /// </summary>
        private const char RESULTS_DELIMITER = '\t';
        #endregion

        #region properties
        public TextBox SearchBox
        {
            get
            {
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
                if (mainWindow == null)
                {
                    mainWindow = Application.Current.MainWindow as MainForm;
                }
                return mainWindow;
            }
        }

        public string HomePageFileName
        {
            get
            {
                return "ULToolConjugation.html";
            }
        }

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
                return ((KeyValuePair<DALNETRALanguage, string>)languageChooser.SelectedItem).Key;
            }
            set
            {
                // No selection is made when the value is not in the list, and the previous
                // selection stays.
                foreach (var item in languageChooser.ItemsSource)
                {
                    if (((KeyValuePair<DALNETRALanguage, string>)item).Key == value)
                    {
                        languageChooser.SelectedItem = item;
                    }
                }
            }
        }
        #endregion

        #region semipermanent_member_variables
        // Arguably these could be properties, but I didn't feel like making the effort

        private ULConjugationToolState stateForReplayingWhenDoneLoading;
        protected ULConjugationToolState stateAtLastRedraw;

        protected ULConjugationToolJSResponder jsResponder = new ULConjugationToolJSResponder();

        private int? fontSize = null;
        protected InputBinding changeDictionaryInputBinding;
        protected CommandBinding changeDictionaryCommandBinding;
        protected InputBinding webBrowserFocusInputBinding;
        protected CommandBinding webBrowserFocusCommandBinding;
        protected InputBinding increaseFontSizeInputBinding;
        protected CommandBinding increaseFontSizeCommandBinding;
        protected InputBinding decreaseFontSizeInputBinding;
        protected CommandBinding decreaseFontSizeCommandBinding;

        private TextBox searchBox;
        protected MainForm mainWindow;

        #endregion

        #region init
        public ULConjugationToolHomePage()
        {
            InitializeComponent();
            PopulateLanguageMenu();

            // create & configure data bindings
            this.changeDictionaryInputBinding = new InputBinding(changeDictionaryRoutedCommand, new KeyGesture(Key.M, ModifierKeys.Control));
            this.changeDictionaryCommandBinding = new CommandBinding(changeDictionaryRoutedCommand);
            changeDictionaryCommandBinding.Executed += new ExecutedRoutedEventHandler(changeDictionaryCommandBinding_Executed);

            this.webBrowserFocusInputBinding = new InputBinding(webBrowserFocusRoutedCommand, new KeyGesture(Key.H, ModifierKeys.Control));
            this.webBrowserFocusCommandBinding = new CommandBinding(webBrowserFocusRoutedCommand);
            webBrowserFocusCommandBinding.Executed += new ExecutedRoutedEventHandler(webBrowserFocusCommandBinding_Executed);

            this.increaseFontSizeInputBinding = new InputBinding(increaseFontSizeRoutedCommand, new KeyGesture(Key.OemPlus, ModifierKeys.Control));
            this.increaseFontSizeCommandBinding = new CommandBinding(increaseFontSizeRoutedCommand);
            increaseFontSizeCommandBinding.Executed += new ExecutedRoutedEventHandler(increaseFontSizeCommandBinding_Executed);
            
            this.decreaseFontSizeInputBinding = new InputBinding(decreaseFontSizeRoutedCommand, new KeyGesture(Key.OemMinus, ModifierKeys.Control));
            this.decreaseFontSizeCommandBinding = new CommandBinding(decreaseFontSizeRoutedCommand);
            decreaseFontSizeCommandBinding.Executed += new ExecutedRoutedEventHandler(decreaseFontSizeCommandBinding_Executed);

            increaseFontButton.Command = increaseFontSizeRoutedCommand;
            decreaseFontButton.Command = decreaseFontSizeRoutedCommand;

            // hide this until we have results from this page
            tenseChooser.Visibility = Visibility.Hidden;

            // Allow the JS inside the webpage to call methods of this form
            webBrowser.ObjectForScripting = this.jsResponder;
            this.MainWindow.Navigating += new NavigatingCancelEventHandler(this.MainWindow_Navigating);

            ToolCultureResources.UpdateToolsCulture(this);

            this.EnableEventHandling();

            this.FocusAndSelectAllOnSearchBox();
        }

        public ULConjugationToolHomePage(DALNETRALanguage startupLanguage) : this()
        {
            foreach (KeyValuePair<DALNETRALanguage, string> item in languageChooser.Items)
            {
                if (item.Key == startupLanguage)
                {
                    // Temporarily disable event handling to avoid reloading the home page
                    // when we just want to change ULLanaguages
                    DisableEventHandling();
                    // Handlers are detached so that choosing the startup language does not start a
                    // search before the page has loaded.
                    languageChooser.SelectedItem = item;
                    EnableEventHandling();
                    break;
                }
            }
        }

        public ULConjugationToolHomePage(ULConjugationToolState state) : this()
        {
            stateForReplayingWhenDoneLoading = state;
        }
        #endregion

        #region core functions

        protected void PopulateLanguageMenu()
        {
            ObservableCollection<KeyValuePair<DALNETRALanguage, string>> newLanguages = new ObservableCollection<KeyValuePair<DALNETRALanguage, string>>();

            DALNETRADataManager dataManager = AltaLor.DataManager;
            // Goes through every enum value between kULEnglish and kULEndLanguages, so it depends on how
            // that enum is ordered.
            for (DALNETRALanguage lang = DALNETRALanguage.kULEnglish; lang < DALNETRALanguage.kULEndLanguages; ++lang)
            {
                if (dataManager.isConjugationLanguageAvailable(lang))
                {
                    newLanguages.Add(new KeyValuePair<DALNETRALanguage,string>(lang,lang.GetDisplayableName()));
                }
            }

            languageChooser.ItemsSource = newLanguages;
            // If no language is available, nothing is selected, and any later SelectedLanguage or
            // CreateContentStateFromUI call fails when unboxing the null item.
            if (languageChooser.Items.Count > 0)
            {
                languageChooser.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Enable and Disable must stay paired. Calling Enable twice attaches every handler twice
        /// and adds each key binding to the main window twice.
        /// </summary>
        public void EnableEventHandling()
        {
            // Enable event handling
            this.SearchBox.TextChanged += new TextChangedEventHandler(this.searchBox_TextChanged);
            this.SearchBox.KeyUp+=new KeyEventHandler(SearchBox_KeyUp);
            this.languageChooser.SelectionChanged += new SelectionChangedEventHandler(this.languageChooser_SelectionChanged);
            this.tenseChooser.SelectionChanged += new SelectionChangedEventHandler(this.tenseChooser_SelectionChanged);
            
            // bind to interface language changes
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange += new InterfaceLanguageDidChangeHandler(this.EventCoordinatior_InterfaceLanguageDidChange);

            jsResponder.UserClickedInfinitive += new UserClickedInfinitiveHandler(jsResponder_UserClickedInfinitive);

            // Add our keydown data bindings
            this.MainWindow.InputBindings.Add(this.changeDictionaryInputBinding);
            this.MainWindow.CommandBindings.Add (this.changeDictionaryCommandBinding);

            this.MainWindow.InputBindings.Add(this.webBrowserFocusInputBinding);
            this.MainWindow.CommandBindings.Add(this.webBrowserFocusCommandBinding);

            this.MainWindow.InputBindings.Add(this.increaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Add(this.increaseFontSizeCommandBinding);

            this.MainWindow.InputBindings.Add(this.decreaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Add(this.decreaseFontSizeCommandBinding);
        }

        public void DisableEventHandling()
        {
            this.SearchBox.TextChanged -= new TextChangedEventHandler(this.searchBox_TextChanged);
            this.SearchBox.KeyUp-=new KeyEventHandler(SearchBox_KeyUp);
            this.languageChooser.SelectionChanged -= new SelectionChangedEventHandler(this.languageChooser_SelectionChanged);
            this.tenseChooser.SelectionChanged -= new SelectionChangedEventHandler(this.tenseChooser_SelectionChanged);
            
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange -= new InterfaceLanguageDidChangeHandler(this.EventCoordinatior_InterfaceLanguageDidChange);

            jsResponder.UserClickedInfinitive -= new UserClickedInfinitiveHandler(jsResponder_UserClickedInfinitive);

            this.MainWindow.InputBindings.Remove(this.changeDictionaryInputBinding);
            this.MainWindow.CommandBindings.Remove(this.changeDictionaryCommandBinding);

            this.MainWindow.InputBindings.Remove(this.webBrowserFocusInputBinding);
            this.MainWindow.CommandBindings.Remove(this.webBrowserFocusCommandBinding);

            this.MainWindow.InputBindings.Remove(this.increaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Remove(this.increaseFontSizeCommandBinding);

            this.MainWindow.InputBindings.Remove(this.decreaseFontSizeInputBinding);
            this.MainWindow.CommandBindings.Remove(this.decreaseFontSizeCommandBinding);
        }
        #endregion

        #region keybindings

        private void increaseFontSizeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            webBrowser.InvokeScript("increaseFontSize");
            // The browser script is the source of truth for the font size. The value read back is
            // kept so later states carry it. The cast throws if the script returns something other
            // than an int.
            this.fontSize = (int)webBrowser.InvokeScript("getFontSize");
        }

        private void decreaseFontSizeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            webBrowser.InvokeScript("decreaseFontSize");
            this.fontSize = (int)webBrowser.InvokeScript("getFontSize");
        }
        public static RoutedCommand changeDictionaryRoutedCommand = new RoutedCommand();
        public static RoutedCommand webBrowserFocusRoutedCommand = new RoutedCommand();
        public static RoutedCommand increaseFontSizeRoutedCommand = new RoutedCommand();
        public static RoutedCommand decreaseFontSizeRoutedCommand = new RoutedCommand();

        private void webBrowserFocusCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The page script must be loaded before focus moves into the browser, so the home page
            // is reloaded and the search is repeated in LoadCompleted. Nothing happens if no
            // document has been loaded yet.
            if (this.webBrowser.Document != null)
            {

                // We'll set the web browser's initial focus and selection after the page is done loading
                webBrowser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(webBrowserFocus_LoadCompleted);

                NavigateToWebHome();
            }
        }

        void webBrowserFocus_LoadCompleted(object sender, NavigationEventArgs e)
        {
            webBrowser.LoadCompleted -= new System.Windows.Navigation.LoadCompletedEventHandler(webBrowserFocus_LoadCompleted);

            // Create conjugation state for our current search results
            ULConjugationToolState s = CreateContentStateFromUI();
            PerformSearchAndDisplayResults(s);

            // Finally, activate in the web browser
            System.Windows.Interop.IKeyboardInputSink ks = webBrowser as System.Windows.Interop.IKeyboardInputSink;
            // TabInto moves keyboard focus inside the hosted browser content, which a plain Focus
            // call on the WebBrowser control does not do.
            ks.TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }

        // This is the callback function for the keybinding, which triggers after a binding match
        public void changeDictionaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectNextModuleInLanguageChooser();
        }
        #endregion

        #region event handlers
        private void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            // Get current selection
            DisableEventHandling();
            DALNETRALanguage currentSelection = SelectedLanguage;

            // Cleared first so the new collection replaces the old one. PopulateLanguageMenu
            // selects index 0, and this restores the previous choice afterwards.
            languageChooser.ItemsSource = null;
            PopulateLanguageMenu();

            // Restore selection
            SelectedLanguage = currentSelection;
            EnableEventHandling();
        }

        private void MainWindow_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            /// We might be prompted to navigate away from this page if we have opened this page
            /// as an alternate route to some other module, such as ultrapedia. That is totally valid,
            /// and in those cases we want to disable our own event handling. Cover those cases here.
            if (e.Content != this)
            {
                this.DisableEventHandling();
                // Once another page is shown, this page unhooks itself from the shared main
                // window, so its shortcuts and handlers no longer act on a page that is not
                // visible.
                this.MainWindow.Navigating -= new NavigatingCancelEventHandler(this.MainWindow_Navigating);
            }
            else
            {
                ///If the user has navigated back or forward, restore this document from a saved state, 
                ///among the JavaScripts (within the browser) being re-activated.
                if (e.TargetContentState != null)
                {
                    // No need to do anything because the webBrowser will take care of it
                }
                else
                {
                    // Right now, a new ULConjugationToolHomePage is created every time we go home. We'd need to bind to the webBrowsers "Load Complete" event
                    // instead after a new page is created. This doesn't actually work when populating the very first load, so
                    // we save bindings for this special case
                    webBrowser.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(webBrowser_LoadCompleted);
                }
            }
        }

        /// <summary>
        /// Event handler to detect when the user changes the selected language from the GUI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void languageChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Repeat the text search, but with our new language
            ULConjugationToolState s = CreateContentStateFromUI();
            PerformSearchAndDisplayResults(s);
        }

        /// <summary>
        /// Event handler to do a search when the text is modified
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box reloads the blank home page and does not run a search.
            if (!String.IsNullOrEmpty(this.SearchBox.Text))
            {
                ULConjugationToolState s = CreateContentStateFromUI();
                PerformSearchAndDisplayResults(s);
            } else
            {
                NavigateToWebHome();
            }

        }

        /// <summary>
        /// This will take us back to the proper state after having backed up to a disambiguation page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The key is always marked handled, including Return. Return only reselects the text
            // and never starts a search, because searching is driven by TextChanged.
            e.Handled = true;
            if (e.Key == Key.Return)
            {
                FocusAndSelectAllOnSearchBox();
                return;
            }
            else if (stateAtLastRedraw == null || stateAtLastRedraw.ResultType != ULConjugationResultType.MultipleMatch)
            {
                return;
            }

            /// Get the current lemma, and check whether any of the options generated in the disambiguation
            /// step match it. If so, go right to that search result and display it.
            string reqString = this.SearchBox.Text;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // stateAtLastRedraw.Output is parsed as XML, so the disambiguation markup from
            // GetDisambiguationOutput has to stay well-formed or Load throws. XmlResolver is set
            // to null so that nothing external gets resolved while parsing.
            doc.Load(new StringReader(stateAtLastRedraw.Output));
            var nl = doc.GetElementsByTagName("li");
            foreach (XmlNode li in nl)
            {
                // Only an exact, case-sensitive match with one of the listed headwords jumps to
                // its conjugation, so typing a listed verb in full behaves as if it had been
                // clicked.
                if (li.InnerText == reqString)
                {
                    jsResponder_UserClickedInfinitive(null, new UserClickedInfinitiveArgs(reqString));
                    return;
                }
            }

        }

        private void tenseChooser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int tense = ((System.Collections.Generic.KeyValuePair<int, string>)(tenseChooser.SelectedItem)).Key;

            // rebuild the output based on new tense
            ULConjugationToolState s = new ULConjugationToolState(stateAtLastRedraw);
            s.Tense = tense;
            // Throws if the chosen tense is missing from the cached results. The items come from
            // the same results, so they normally match.
            s.Output = HtmlForInfinitive(stateAtLastRedraw.SearchText, s.Tense, stateAtLastRedraw.ConjugationResults);

            UpdateDisplayAndSaveState(s);
            stateAtLastRedraw = s;
        }

        private void jsResponder_UserClickedInfinitive(object sender, UserClickedInfinitiveArgs e)
        {
            // Disable event handling to disable a repeated search. Make sure we've set the search test inside the box first.
            DisableEventHandling();
            this.SearchBox.Text = e.Infinitive;
            EnableEventHandling();            

            // Create conjugation state for our current search results
            ULConjugationToolState s = CreateContentStateFromUI();
            // The clicked headword is treated as exact without calling getMatchingVerbs.
            // ResultsForInfinitive returns null if getVerb fails, and PopulateTenseMenu would then
            // fail while enumerating it.
            s.ResultType = ULConjugationResultType.ExactMatch;
            s.ConjugationResults = ResultsForInfinitive(s.SearchText, s.Language);
            s.Tense = PopulateTenseMenu(s.ConjugationResults, s.Language);
            s.Output = HtmlForInfinitive(s.SearchText, s.Tense, s.ConjugationResults);

            UpdateDisplayAndSaveState(s);
            this.stateAtLastRedraw = s;

            FocusAndSelectAllOnSearchBox();
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // This method detects when the web browser is open for the first time, loads home page
            webBrowser.LoadCompleted -= new System.Windows.Navigation.LoadCompletedEventHandler(webBrowser_LoadCompleted);

            // A state given to the constructor can only be replayed once the HTML and its script
            // functions exist. It is cleared so it runs only once.
            if (stateForReplayingWhenDoneLoading != null)
            {
                // We have a state for replaying
                stateForReplayingWhenDoneLoading.Replay(this.MainWindow.NavigationService, NavigationMode.New);
                stateForReplayingWhenDoneLoading = null;
            } 
            else
            {
                // Perform an initial search with user settings
                if (!String.IsNullOrEmpty(this.SearchBox.Text))
                {
                    // If we have an initial text, for example when navigating between verbs, then search for it in the browser
                    ULConjugationToolState s = CreateContentStateFromUI();
                    PerformSearchAndDisplayResults(s);
                }
            }
        }
        #endregion

        #region main ui functions, many scripting calls

        public void PerformSearchAndDisplayResults(ULConjugationToolState state)
        {
            PerformSearchAndDisplayResults(state, -1);
        }

        public void PerformSearchAndDisplayResults(ULConjugationToolState state, int selectThisTenseIfPossible)
        {
            bool hasData;
            var isAvailable = state.Language.isAvailable(out hasData);

            if (!isAvailable)
            {
                throw new Exception("Tried to use a language that isn't available.");
            }

            // If the module has expired, show the expiration message
            if (hasData)
            {
                var moduleInfos = ULModuleInfo.ModuleInfosForDisplay(false, true);

                ULModuleInfo expiredProductModuleInfo = null;
                foreach (var moduleInfo in moduleInfos)
                {
                    if (moduleInfo.SearchLanguage == state.Language || moduleInfo.TranslationLanguage == state.Language)
                    {
                        if (moduleInfo.IsExpired)
                        {
                            expiredProductModuleInfo = moduleInfo;
                            break;
                        }
                    }
                }

                // Thrown when hasData reports expiry but none of the modules for display that
                // cover this language are marked expired.
                if (expiredProductModuleInfo == null)
                    throw new Exception("Trying to show expired message when no datasets containing the language are expired");

                webBrowser.InvokeScript("displayExpirationMessage", AltaLor.HtmlForExpiredReminderPage(state.Language.GetDisplayableName(), expiredProductModuleInfo.StoreProductCode()));
                // Returns without setting stateAtLastRedraw, so the last good result stays as the
                // history baseline.
                return;
            }

            if (String.IsNullOrEmpty(state.SearchText))
            {
                return;
            }

            // At most 20 headwords are requested. An empty string in the array separates groups,
            // see GetDisambiguationOutput, so a list of that shape still counts toward Length.
            string[] matches = AltaLor.DataManager.getMatchingVerbs(state.Language, state.SearchText, false, 20, true, true);
            switch (matches.Length)
            {
                case 0:
                {
                    state.ResultType = ULConjugationResultType.Miss;
                    
                    // Always true here, because empty text returned earlier. The empty-output
                    // branch is never reached from this method.
                    if (!String.IsNullOrEmpty(state.SearchText))
                    {
                        StringBuilder output = new StringBuilder();
                        output.Append("<div class='ULMessage'><h1>");
                        output.Append(ULConjugationTool.Properties.Resources.NoEntriesFoundHeader);
                        output.Append("</h1><p>");
                        output.Append(String.Format(ULConjugationTool.Properties.Resources.NoEntriesBody, state.SearchText));
                        output.Append("</p></div>");

                        state.Output = output.ToString();
                    } else
                    {
                        state.Output = "";
                    }
                    
                    UpdateDisplayAndSaveState(state);
                } break;
                case 1:
                    {
                        state.ResultType = ULConjugationResultType.ExactMatch;

                        state.ConjugationResults = ResultsForInfinitive(matches[0], state.Language);
                        // selectThisTenseIfPossible takes priority over the tense already in the
                        // chooser; -1 means no preference.
                        state.Tense = PopulateTenseMenu(state.ConjugationResults, state.Language, selectThisTenseIfPossible);
                        state.Output = HtmlForInfinitive(matches[0], state.Tense, state.ConjugationResults);

                        UpdateDisplayAndSaveState(state);
                    } break;
                default:
                    state.ResultType = ULConjugationResultType.MultipleMatch;
                    state.Output = GetDisambiguationOutput(matches);
                    UpdateDisplayAndSaveState(state);
                    break;

            }
            // Set again after UpdateDisplayAndSaveState, which already sets it. The state passed
            // in is what later comparisons use.
            this.stateAtLastRedraw = state;
        }

        protected Dictionary<int, Dictionary<int,string>> ResultsForInfinitive(string infinitive, DALNETRALanguage language)
        {
            DALNETRADataManager dataManager = AltaLor.DataManager;
            Dictionary<int, Dictionary<int, string>> results = new Dictionary<int, Dictionary<int, string>>();

           
            DALNETRAVerb verb = null;
            bool found = AltaLor.DataManager.getVerb(language, infinitive, out verb);
            if (!found)
            {
                // Returns null, not an empty dictionary, when the verb is missing. Callers that
                // enumerate the result must check for null.
                return null;
            }

            int[] tenses = dataManager.getTenses(language, verb, false);
            foreach (int tense in tenses)
            {
                // Add throws if getTenses returns the same tense code twice, and the inner Add
                // throws the same way for a duplicate person.
                results.Add(tense, new Dictionary<int, string>());
                int[] persons = dataManager.getPersons(language, verb, tense);

                foreach (int person in persons)
                {
                    string personText = dataManager.getConjugationDisplayText(language, verb, RESULTS_DELIMITER, tense, person);
                    results[tense].Add(person, personText);
                }
            }

            return results;
        }

        protected string HtmlForInfinitiveSearchResults(Dictionary<int, Dictionary<int, string>> results, char tempSeparator, DALNETRALanguage language)
        {
            StringBuilder output = new StringBuilder();
            output.Append("<table id='winConjResults' border='1'>");

            foreach (KeyValuePair<int, Dictionary<int, string>> kvp in results)
            {
                int tenseCode = kvp.Key;
                Dictionary<int, string> tenseResultsDict = kvp.Value;


                string tenseName = AltaLor.DataManager.getTenseName(language, tenseCode);

                output.Append("<tr><td colspan='2'>");
                output.Append(tenseName);
                output.Append("</td></tr>");

                foreach (KeyValuePair<int, string> secondKvp in tenseResultsDict)
                {
                    string resultString = secondKvp.Value;

                    // Apply custom formatting based on the tense we are formatting
                    string formattingString = " class='l' ";
                    // Participle and infinitive rows hold a single form, so they span both columns
                    // instead of being split. The test matches the English tense names returned by
                    // getTenseName.
                    if (tenseName.Contains("participle") || tenseName == "Infinitive")
                    {
                        // These tenses just have one output, not a matrix of persons versus output
                        formattingString = " colspan='2' ";
                    }

                    output.Append("<tr class='r'><td");
                    output.Append(formattingString);
                    output.Append(">");
                    output.Append(resultString.Replace(tempSeparator.ToString(),"</td><td>"));
                    output.Append("</td></tr>");
                }
            }

            output.Append("</table>");
            return output.ToString();
        }

        protected string GetDisambiguationOutput(string[] headwords)
        {
            StringBuilder output = new StringBuilder();
            output.Append("<ul id='ULDisambiguation' class='ULDisambiguation'>");

            int nItems = headwords.Length;
            bool firstType = false;
            for (int count = 0; count < nItems; count++)
            {
                // An empty headword adds no item. It marks the next real item with ruleAbove to
                // draw a separator between groups. Item ids keep the raw index, so they can skip
                // numbers, as in ULMatch0, ULMatch2.
                if (String.IsNullOrEmpty(headwords[count]))
                {
                    firstType = true;
                    continue;
                }

                output.Append("<li id='ULMatch");
                // The same index goes into the id and the script handlers, so the page script can
                // match a click to its item by number.
                output.Append(count);
                output.Append("' onmousedown='selectMatch(");
                output.Append(count);
                output.Append(")' onmouseup='clickMatch(");
                output.Append(count);
                output.Append(")'");

                // Headwords sometimes list multiple types, this is indicated by an empty headword
                if (firstType)
                {
                    output.Append(" class='ruleAbove'");
                    firstType = false;
                }

                output.Append(">");
                // Headwords are added without escaping. The XML parse in SearchBox_KeyUp depends
                // on them not containing markup characters such as & or <.
                output.Append(headwords[count]);
                output.Append("</li>");
            }

            output.Append("</ul>");
            return output.ToString();
        }

        public int PopulateTenseMenu(Dictionary<int, Dictionary<int, string>> resultsCollection, DALNETRALanguage language)
        {
            return PopulateTenseMenu(resultsCollection, language, -1);
        }

        public int PopulateTenseMenu(Dictionary<int, Dictionary<int, string>> resultsCollection, DALNETRALanguage language, int selectThisTenseIfPossible)
        {
            // Get current settings
           ULConjugationToolState currentState = CreateContentStateFromUI();

            // Store our result
            KeyValuePair<int, string> currentTense = new KeyValuePair<int, string>(-1,"");
            KeyValuePair<int, string> previousTense = new KeyValuePair<int, string>(-1, "");
            ObservableCollection<KeyValuePair<int, string>> entries = new ObservableCollection<KeyValuePair<int, string>>();

            // Determine which tense we need for the previous user setting, if that is possible
            foreach (KeyValuePair<int, Dictionary<int, string>> kvp in resultsCollection)
            {
                int nextTenseCode = kvp.Key;
                string nextTenseString = AltaLor.DataManager.getTenseName(language, nextTenseCode);

                KeyValuePair<int, string> tenseEntry = new KeyValuePair<int, string>(nextTenseCode, nextTenseString);
                entries.Add(tenseEntry);

                if (currentState.Tense == tenseEntry.Key) {
                    // The user tense is the proper choice
                    currentTense = tenseEntry;
                }

                if (selectThisTenseIfPossible == tenseEntry.Key) {
                    previousTense = tenseEntry;
                }

            }

            // Set tense options here
            DisableEventHandling();

            tenseChooser.ItemsSource = entries;

            int currentTenseCode = -1;
            if (previousTense.Key != -1)
            {
                // User prefers a different tense than current, and we can set that.
                tenseChooser.SelectedItem = previousTense;
                currentTenseCode = previousTense.Key;
            }
            else if (currentTense.Key != -1)
            {
                // Keep the tense that is currently selected
                tenseChooser.SelectedItem = currentTense;
                currentTenseCode = currentTense.Key;
            }
            else if (tenseChooser.Items.Count > 0)
            {
                // Can't find a match from last state, just default to the first item in the new tense list
                tenseChooser.SelectedIndex = 0;
                currentTenseCode = ((KeyValuePair<int, string>)tenseChooser.SelectedItem).Key;
            }

            EnableEventHandling();

            tenseChooser.Visibility = Visibility.Visible;

            // Returns -1 when the verb has no tenses. HtmlForInfinitive then throws because the
            // key is not found.
            return currentTenseCode;
        }

        protected string HtmlForInfinitive(string infinitive, int tense, Dictionary<int, Dictionary<int, string>> resultsCollection)
        {
            // Tense must be a key of resultsCollection, usually the code returned by
            // PopulateTenseMenu.
            if (!resultsCollection.ContainsKey(tense))
            {
                throw new Exception("Tense not found when generating output for conjugation.");
            }

            StringBuilder output = new StringBuilder();
            Dictionary<int, string> tenseResultsDict = resultsCollection[tense];
           
            output.Append("<dl>");
            foreach (KeyValuePair<int, string> secondKvp in tenseResultsDict)
            {
                string resultString = secondKvp.Value;

                // Each entry is "person<TAB>form", which becomes <dt>person</dt><dd>form</dd>. A
                // form without person comes with an empty person, so it still lands in the <dd>.
                String tempFormat = resultString.Replace(RESULTS_DELIMITER.ToString(), "</dt><dd>");
                output.Append("<dt>");
                output.Append(tempFormat);
                output.Append("</dd>");
            }

            output.Append("</dl>");

            return output.ToString();
        }

        protected void UpdateDisplayAndSaveState(ULConjugationToolState state)
        {
            // Save state for history navigation
            bool shouldSavePreviousResult = false;
            // No back entry is pushed while a saved state is being replayed, so moving through
            // history never adds to it, and none is pushed before the first redraw because there
            // is nothing earlier to go back to.
            if (stateAtLastRedraw != null && state.IsCurrentlyReplaying == false)
            {
                bool searchTextDidChange = state.SearchText != stateAtLastRedraw.SearchText;
                bool buttonPressedAfterSearch = false;
                bool newResultInsertedInMiddleOfchain = false;
                if (searchTextDidChange)
                {
                    // if we've typed a character in, replace our latest state with our new state
                    // if we've typed a character successfully, only update our character state
                    // if we've deleted a character, part of our ability to select the back button may have changed: we may have selected the word exit, so
                    // back should just return to our current state
                    // if we've pasted a couple of characters, i.e. there are more than one, we should treat it as an insertion
                    int deltaCharacter = state.SearchText.Length - stateAtLastRedraw.SearchText.Length;
                    buttonPressedAfterSearch = deltaCharacter == 1 && state.SearchText.StartsWith(stateAtLastRedraw.SearchText);
                    bool letterDeleted = deltaCharacter == -1 && stateAtLastRedraw.SearchText.StartsWith(state.SearchText);
                    newResultInsertedInMiddleOfchain = !(buttonPressedAfterSearch || letterDeleted);
                }

                // Clearing the box to empty always saves the previous state, even when the change
                // was a single deleted letter that the prefix test above would have let through.
                bool modifiedSearchByUsingBackspaceCharacter = state.SearchText.Length == 0 && stateAtLastRedraw.SearchText.Length != 0;
                // A change of language, result type or tense always creates a back entry, whatever
                // happened to the text. Typing that turns a multiple-match list into an exact
                // match therefore still gets its own history step.
                bool modifiedLanguageOrResultType = state.Language != stateAtLastRedraw.Language ||
                    state.ResultType != stateAtLastRedraw.ResultType ||
                    state.Tense != stateAtLastRedraw.Tense;

                shouldSavePreviousResult = (modifiedSearchByUsingBackspaceCharacter || modifiedLanguageOrResultType || newResultInsertedInMiddleOfchain);

                if (shouldSavePreviousResult)
                {
                    SaveState(stateAtLastRedraw);
                }
            }

            // Set our output
            this.webBrowser.InvokeScript("didUpdateResult", state.Output);

            if (state.ResultType == ULConjugationResultType.ExactMatch)
            {
                tenseChooser.Visibility = Visibility.Visible;
            }
            else
            {
                tenseChooser.Visibility = Visibility.Hidden;
            }

            this.stateAtLastRedraw = state;

            // searchBox is read through the field here, not through the SearchBox property, so it
            // has to have been set by an earlier SearchBox access. The constructor's
            // EnableEventHandling makes that access.
            if (!searchBox.IsFocused || state.IsCurrentlyReplaying)
            {
                /// After most searches, we should call focus on the search box. The exception to this rule 
                /// is when we have different searches active with mouse defocus event.
                this.FocusAndSelectAllOnSearchBox();
            }
        }

        public bool SelectTense(int tenseToSelect)
        {
            foreach (var item in tenseChooser.Items)
            {
                if (((KeyValuePair<int, string>) item).Key == tenseToSelect)
                {
                    tenseChooser.SelectedItem = item;
                    return true;
                }
            }
            return false;
        }

        public void FocusAndSelectAllOnSearchBox()
        {
            this.SearchBox.Focus();
            this.SearchBox.SelectAll();
        }

        public void NavigateToWebHome()
        {
            webBrowser.Navigate(new Uri(HomePageFullPath));
        }

        public void RefreshCultureDataProvider()
        {
            (this.Resources["CultureResourcesProvider"] as ObjectDataProvider).Refresh();
        }

        /// <summary>
        /// Save a state to allow back navigation through history
        /// </summary>
        /// <param name="state"></param>
        public void SaveState(ULConjugationToolState state)
        {
            NavigationService.AddBackEntry(state);
        }

        public ULConjugationToolState CreateContentStateFromUI()
        {
            // Throws if no language is selected, because the unboxing cast is applied to a null
            // item.
            DALNETRALanguage lang = ((KeyValuePair<DALNETRALanguage, string>)languageChooser.SelectedItem).Key;

            // Create a new state object for the current conjugation search
            var state = new ULConjugationToolState(this.SearchBox.Text, lang, ULConjugationResultType.Unknown, fontSize);

            // Set our tense for any exact matches
            if (tenseChooser.SelectedIndex != -1)
            {
                state.Tense = ((KeyValuePair<int, string>)tenseChooser.SelectedItem).Key;
            }

            return state;
        }

        public void SelectNextModuleInLanguageChooser()
        {
            // Ctrl+M moves through the languages in order and wraps from the last one back to the
            // first.
            if (languageChooser.SelectedIndex < languageChooser.Items.Count - 1)
            {
                // select next item
                languageChooser.SelectedIndex += 1;
            }
            else
            {
                // loop back to the beginning
                languageChooser.SelectedIndex = 0;
            }
        }

        public CustomContentState GetContentState()
        {
            // Returns the last state that was drawn, so back and forward restore the exact output
            // without searching again.
            if (stateAtLastRedraw == null)
            {
                // we haven't done a search yet, but we're already holding a page so it's better to create a state from
                // the page's UI then just return null
                return CreateContentStateFromUI();
            }
            else
            {
                return stateAtLastRedraw;
            }
        }
        #endregion
    }
}

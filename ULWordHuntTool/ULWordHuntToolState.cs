using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Navigation;
using raltetia;
using raltetia.Tools;
using DALNETRA;

namespace ULWordHuntTool {

    /// <summary>
    /// Word Hunt Tool State for navigation support.
    /// 
    /// Stores what has been entered into the search textbox, the module that was selected,
    /// and whether search is set to ignore capitalization or ignore accents for the search.
    /// </summary>
    [Serializable()]
    public class ULWordHuntToolState : CustomContentState {

        /// <summary>
        /// Null option values mean the setting was not recorded, and replay passes them through
        /// unchanged to the page.
        /// </summary>
        public string SearchText { get; set; }
        public ULModuleInfo Module { get; set; }
        public bool? IgnoreCapitalization { get; set; }
        public bool? IgnoreAccents { get; set; }
        public bool? WholeWordsOnly { get; set; }
        public int? FontSize { get; set; }

        /// <summary>
        /// Set only while Replay is driving the UI, so handlers can tell replayed changes from user
        /// changes and avoid adding new history entries.
        /// </summary>
        protected bool isCurrentlyReplaying;                                                               // Flag allows us to check for "back" calls to the replay method while we are currently doing a replay.        
        public bool IsCurrentlyReplaying { get { return isCurrentlyReplaying; } }

        #region Construction

        public ULWordHuntToolState()
            : base() {
            // Empty rather than null so JournalEntryName falls back to the bare tool name.
            SearchText = "";
            Module = null;
            IgnoreAccents = null;
            this.IgnoreCapitalization = null;
            this.WholeWordsOnly = null;
            this.FontSize = null;
        }

        public ULWordHuntToolState(string searchText, ULModuleInfo module, bool? ignoreCaps, bool? ignoreAccents, bool? wholeWordsOnly, int? fontSize)
            : base() {
            this.SearchText = searchText;
            this.Module = module;
            this.IgnoreAccents = ignoreAccents;
            this.IgnoreCapitalization = ignoreCaps;
            this.WholeWordsOnly = wholeWordsOnly;
            this.FontSize = fontSize;

        }

        public ULWordHuntToolState(ULWordHuntToolState copyMe) : base() {
            this.SearchText = copyMe.SearchText;
            this.Module = copyMe.Module;
            // The copy keeps the replay flag, so a state copied during a replay still reports that
            // it is replaying.
            this.isCurrentlyReplaying = copyMe.IsCurrentlyReplaying;
            this.IgnoreAccents = copyMe.IgnoreAccents;
            this.IgnoreCapitalization = copyMe.IgnoreCapitalization;
            this.WholeWordsOnly = copyMe.WholeWordsOnly;
            this.FontSize = copyMe.FontSize;
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Journal entry that is shown in the back/forward list.
        /// </summary>
        public override string JournalEntryName {
            get {
                // A blank search is shown as just the tool name; otherwise the text is appended,
                // e.g. "Word Hunt - bonjour" when the name resource is "Word Hunt".
                if (this.SearchText == string.Empty) {
                    return Properties.Resources.HistoryMenuToolName;
                }
                else {
                    return Properties.Resources.HistoryMenuToolName + " - " + this.SearchText;
                }
            }
        }

        /// <summary>
        /// Called by the NavigationService when navigating to this state either by going back or forward.
        /// This method needs to set up the UI controls of the Word Hunt Tool Home so that it shows the results
        /// of the time gone those past navigations.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="mode">The way they are navigating.</param>
        public override void Replay(NavigationService navigationService, NavigationMode mode) {
            // Module must be non-null here; a state built by the parameterless constructor would
            // throw on replay.
            if (this.Module.SearchLanguage == DALNETRALanguage.kULKlingon || this.Module.TranslationLanguage == DALNETRALanguage.kULKlingon) {
                AltaLor.KlingonIsLastUsedWordHuntDictionary = true;
            } else {
                AltaLor.KlingonIsLastUsedWordHuntDictionary = false;
            }
            MainForm main = Application.Current.MainWindow as MainForm;
            ULWPFToolAgent tAgent;
            ULWordHuntToolHomePage page;

            tAgent = main.toolboxListBox.SelectedValue as ULWPFToolAgent;
            // Only reuse the current page if the word hunt tool is still selected; otherwise
            // another tool's page is showing and must be replaced.
            if (tAgent != null && tAgent is ULWordHuntToolAgent) {                          // Check to see if nothing happened in between the back calls...

                page = (ULWordHuntToolHomePage) navigationService.Content;

                // Raised before any control changes so every handler fired during setup sees the
                // replay in progress.
                isCurrentlyReplaying = true;
                // The application culture may have changed since this entry was recorded, so the
                // page is refreshed before its controls are filled.
                if (ToolCultureResources.CurrentCulture != AltaLor.GetCurrentCulture()) {
                    ToolCultureResources.UpdateToolsCulture(page);
                }

                // Handlers are blocked while controls are set, otherwise each assignment would
                // start its own search and history entry.
                page.DisableEventHandling();                                                // Ok - so, we don't want stuff to genenerate more calls to TextChanged, SelectionChanged, and Checkbox changed - because
                                                                                            // we are re-setting up to the exact state from the history - so we need to block these operations.
                page.SearchBox.Text = this.SearchText;
                page.languageChooser.SelectedValue = Module;
                page.SetSearchPreferencesInWebUI(WholeWordsOnly, IgnoreAccents, IgnoreCapitalization);

                page.EnableEventHandling();                                                 // After all modifications have been made, re-enable event handling so we can...

                // Font size is applied only when one was recorded; a null leaves the page's
                // current size.
                if (FontSize != null) {
                    page.webBrowser.InvokeScript("setFontSize", new object[] { this.FontSize.Value });
                }
                // Runs the search once, explicitly, with this state after all controls hold their
                // final values.
                page.DoSearchAndDrawResults(this);                                          // Resume execution (caused by JS calls) by manually running search, which will regen the webbrowser contents
                                                                                            // with the injected code responses.

                this.isCurrentlyReplaying = false;

            } else {

                // The tool is not selected, so its homepage is opened with this state passed as
                // the argument to restore from.
                tAgent = main.GetToolBox().GetAgentWithName("ULWordHuntToolAgent");
                List<object> args = new List<object>();
                args.Add(this);
                AltaLor.NavigateToToolsHomepage(tAgent, null, args);
                // The selection handler is detached while the list is updated so selecting the
                // agent does not navigate a second time.
                main.toolboxListBox.SelectionChanged -= main.toolboxListBox_SelectionChanged;
                main.toolboxListBox.SelectedItem = tAgent;
                main.toolboxListBox.SelectionChanged += main.toolboxListBox_SelectionChanged;
            }

        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;

using raltetia;
using raltetia.Tools;

namespace ObneTro
{
    /// <summary>
    /// A search of the dictionary tool for history and for the next launch: the search text, the
    /// module searched and the page's font size (null until the user resized the text).
    /// </summary>
    [Serializable]
    public class ObneTroState : CustomContentState
    {
        public string SearchText { get; set; }
        public ULModuleInfo Module { get; set; }
        public int? FontSize { get; set; }

        /// <summary>
        /// Set only while Replay drives the page, so the search it runs saves no history.
        /// </summary>
        protected bool isCurrentlyReplaying = false;
        public bool IsCurrentlyReplaying
        {
            get { return isCurrentlyReplaying; }
        }

        public ObneTroState(string searchText, ULModuleInfo module, int? fontSize)
        {
            this.SearchText = searchText;
            this.Module = module;
            this.FontSize = fontSize;
        }

        /// <summary>
        /// Journal entry that is shown in the back/forward list.
        /// </summary>
        public override string JournalEntryName
        {
            get
            {
                if (String.IsNullOrEmpty(this.SearchText))
                {
                    return Properties.Resources.DisplayName;
                }
                return Properties.Resources.DisplayName + " - " + this.SearchText;
            }
        }

        /// <summary>
        /// Puts the search text, module and font size back on the dictionary page and runs the
        /// search; when another tool is showing, opens the dictionary tool with this state.
        /// </summary>
        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
            MainForm main = Application.Current.MainWindow as MainForm;
            ULWPFToolAgent tAgent = main.toolboxListBox.SelectedValue as ULWPFToolAgent;

            if (tAgent != null && tAgent is ObneTroAgent)
            {
                ObneTroHomePage page = (ObneTroHomePage)navigationService.Content;
                isCurrentlyReplaying = true;
                if (ToolCultureResources.CurrentCulture != AltaLor.GetCurrentCulture())
                {
                    ToolCultureResources.UpdateToolsCulture(page);
                }

                page.DisableEventHandling();
                page.SearchBox.Text = this.SearchText;
                page.SelectModuleInLanguageChooser(this.Module);
                page.EnableEventHandling();

                if (FontSize != null)
                {
                    page.webBrowser.InvokeScript("setFontSize", new object[] { this.FontSize.Value });
                }
                page.DoSearchAndDrawResults(this);
                isCurrentlyReplaying = false;
            }
            else
            {
                tAgent = main.GetToolBox().GetAgentWithName("ObneTroAgent");
                List<object> args = new List<object>();
                args.Add(this);
                AltaLor.NavigateToToolsHomepage(tAgent, null, args);
                main.toolboxListBox.SelectionChanged -= main.toolboxListBox_SelectionChanged;
                main.toolboxListBox.SelectedItem = tAgent;
                main.toolboxListBox.SelectionChanged += main.toolboxListBox_SelectionChanged;
            }
        }
    }
}

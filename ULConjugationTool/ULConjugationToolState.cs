using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using DALNETRA;
using raltetia;
using raltetia.Tools;

namespace ULConjugationTool
{
    /// <summary>
    /// Conjugation tool state for history and for the next launch: the search text, the
    /// language, what the search found, the tense shown, the output drawn and the font size.
    /// </summary>
    [Serializable]
    public class ULConjugationToolState : CustomContentState
    {
        public string SearchText { get; set; }
        public DALNETRALanguage Language { get; set; }
        public ULConjugationResultType ResultType { get; set; }
        /// <summary>
        /// -1 when no tense is chosen.
        /// </summary>
        public int Tense { get; set; }
        public string Output { get; set; }
        public Dictionary<int, Dictionary<int, string>> ConjugationResults { get; set; }
        public int? FontSize { get; set; }

        protected bool isCurrentlyReplaying;
        /// <summary>
        /// True while Replay drives the page, so no history entry is added.
        /// </summary>
        public bool IsCurrentlyReplaying { get { return isCurrentlyReplaying; } }

        public ULConjugationToolState(string searchText, DALNETRALanguage language, ULConjugationResultType resultType, int? fontSize)
            : base()
        {
            this.SearchText = searchText;
            this.Language = language;
            this.ResultType = resultType;
            this.Tense = -1;
            this.FontSize = fontSize;
        }

        public ULConjugationToolState(ULConjugationToolState copyMe)
            : base()
        {
            this.SearchText = copyMe.SearchText;
            this.Language = copyMe.Language;
            this.ResultType = copyMe.ResultType;
            this.Tense = copyMe.Tense;
            this.Output = copyMe.Output;
            this.ConjugationResults = copyMe.ConjugationResults;
            this.FontSize = copyMe.FontSize;
            this.isCurrentlyReplaying = copyMe.IsCurrentlyReplaying;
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
                else
                {
                    return Properties.Resources.DisplayName + " - " + this.SearchText;
                }
            }
        }

        /// <summary>
        /// Sets the page's controls to this state and searches again, or opens the tool with this
        /// state when another tool is selected.
        /// </summary>
        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
            MainForm main = Application.Current.MainWindow as MainForm;
            ULWPFToolAgent tAgent = main.toolboxListBox.SelectedValue as ULWPFToolAgent;

            if (tAgent != null && tAgent is ULConjugationToolAgent)
            {
                ULConjugationToolHomePage page = (ULConjugationToolHomePage)navigationService.Content;

                isCurrentlyReplaying = true;
                if (ToolCultureResources.CurrentCulture != AltaLor.GetCurrentCulture())
                {
                    ToolCultureResources.UpdateToolsCulture(page);
                }

                page.DisableEventHandling();
                page.SearchBox.Text = this.SearchText;
                page.SelectedLanguage = this.Language;
                page.SelectTense(this.Tense);
                page.EnableEventHandling();

                if (FontSize != null)
                {
                    page.webBrowser.InvokeScript("setFontSize", new object[] { this.FontSize.Value });
                }
                page.PerformSearchAndDisplayResults(this, this.Tense);

                isCurrentlyReplaying = false;
            }
            else
            {
                tAgent = main.GetToolBox().GetAgentWithName("ULConjugationToolAgent");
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

/*
 * Serializable journal entry that records only the language chooser's index. Replay has two paths:
 * if this tool's agent is already selected in the toolbox, it brings the culture up to date and
 * sets the index on the current page with its hooks detached; otherwise it navigates to the tool's
 * home page, passing itself as the sole argument so the new page replays it after its first load,
 * and then selects the agent in the toolbox.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using raltetia;
using raltetia.Tools;

namespace ULExamplesTool
{
	[Serializable]
    public class ULExamplesToolState : CustomContentState
    {
        public int SelectedModuleIndex { get; set; }

		/// <summary>
		/// True only while Replay is changing the current page, so other code can tell a replayed
		/// selection from a user's.
		/// </summary>
		protected bool isCurrentlyReplaying = false;
		public bool IsCurrentlyReplaying
		{
			get { return isCurrentlyReplaying; }
		}

        public ULExamplesToolState(int selectedModuleIndex)
        {
            this.SelectedModuleIndex = selectedModuleIndex;
        }

        public override string JournalEntryName
        {
            get
            {
                return ULExamplesTool.Properties.Resources.DisplayName;
            }
        }

        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
            var mainWindow = Application.Current.MainWindow as MainForm;
            var agent = mainWindow.toolboxListBox.SelectedValue as ULWPFToolAgent;

            if (agent != null && agent is ULExamplesToolAgent)
            {
                // This path assumes the navigation service is showing this tool's home page, since
                // the selected agent is this tool's.
                var currentToolHomePage = (ULExamplesToolHomePage)navigationService.Content;
                isCurrentlyReplaying = true;

                if(ToolCultureResources.CurrentCulture != AltaLor.GetCurrentCulture())
                {
                    ToolCultureResources.UpdateToolsCulture(currentToolHomePage); 
                }

                currentToolHomePage.DisableEventHandling();
                // Event handling is off while the index changes, then turned back on.
                currentToolHomePage.SelectModuleInLanguageChooser(this.SelectedModuleIndex);
                currentToolHomePage.EnableEventHandling();
                isCurrentlyReplaying = false;
            }
            else
            {
                agent = mainWindow.GetToolBox().GetAgentWithName("ULExamplesToolAgent");
                var args = new List<Object>();
                args.Add(this);
                AltaLor.NavigateToToolsHomepage(agent, null, args);

                //if the only state we restored was this tool, we need to set it as the selected tool in the toolbox
                mainWindow.toolboxListBox.SelectionChanged -= mainWindow.toolboxListBox_SelectionChanged;
                // SelectionChanged is detached around this assignment so that selecting the agent
                // does not run the toolbox's own navigation a second time.
                mainWindow.toolboxListBox.SelectedItem = agent;
                mainWindow.toolboxListBox.SelectionChanged += mainWindow.toolboxListBox_SelectionChanged;
            }
        }
    }
}

/*
 * Records a dictionary selection index as a journal entry and restores it. When the toolbox
 * selection is this tool's agent, Replay applies the index to the shown page. Otherwise it
 * navigates to the tool's home page with itself as the argument, so the new page replays it after
 * its web content loads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using raltetia;
using raltetia.Tools;

namespace ULTranslateTool
{
    /// <summary>
    /// Journal entries are stored, so the state must be serializable.
    /// </summary>
    [Serializable]
    public class ULTranslateToolState : CustomContentState
    {
        public int SelectedModuleIndex { get; set; }

        /// <summary>
        /// True only while the already-loaded branch of Replay is setting the index.
        /// </summary>
        protected bool isCurrentlyReplaying = false;
        public bool IsCurrentlyReplaying { get { return isCurrentlyReplaying; } }
        
        public ULTranslateToolState(int selectedModuleIndex)
        {
            SelectedModuleIndex = selectedModuleIndex;
        }

        public override string JournalEntryName
        {
            get
            {
                return ULTranslateTool.Properties.Resources.DisplayName;
            }
        }

        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
            MainForm mainWindow = Application.Current.MainWindow as MainForm;
            ULWPFToolAgent selectedToolInfo = mainWindow.toolboxListBox.SelectedValue as ULWPFToolAgent;
            if (selectedToolInfo != null && selectedToolInfo is ULTranslateToolAgent)
            {
                // Page is already loaded
                ULTranslateToolHomePage homePage = (ULTranslateToolHomePage)navigationService.Content;
                isCurrentlyReplaying = true;
                
                // Update culture, if needed
                if (ToolCultureResources.CurrentCulture != AltaLor.GetCurrentCulture())
                {
                    ToolCultureResources.UpdateToolsCulture(homePage);
                }

                // Replay state
                homePage.DisableEventHandling();

                homePage.SelectModuleInLanguageChooser(SelectedModuleIndex);

                homePage.EnableEventHandling();

                isCurrentlyReplaying = false;
            }
            else
            {
                // Page not loaded
                ULTranslateToolAgent toolAgent = mainWindow.GetToolBox().GetAgentWithName("ULTranslateToolAgent") as ULTranslateToolAgent;
                List<object> args = new List<object>();
                args.Add(this);
                AltaLor.NavigateToToolsHomepage(toolAgent, null, args);

                // Prevent event handler from also firing, which would cause us to navigate twice
                mainWindow.toolboxListBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(mainWindow.toolboxListBox_SelectionChanged);
                mainWindow.toolboxListBox.SelectedItem = toolAgent;
                mainWindow.toolboxListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(mainWindow.toolboxListBox_SelectionChanged);
            }
        }
    }
}

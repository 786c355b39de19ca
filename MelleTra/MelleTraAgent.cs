/*
 * Registers the flashcards tool with the host and sets its localized display and group names. It
 * supplies the tool's icon and sort order, and builds the home page from launch arguments. It
 * saves the selected language index for the next launch and reapplies localization when the
 * interface language changes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using raltetia;
using raltetia.Tools;

namespace MelleTra
{
    internal class MelleTraAgent : ULWPFToolAgent
    {
        public MelleTraAgent()
        {
            SetValue(ULWPFToolAgent.DisplayNameProperty, Properties.Resources.DisplayName);
            SetValue(ULWPFToolAgent.ToolGroupNameProperty, Properties.Resources.ToolGroupName);
            // The handler keeps the two names set above in step with later language changes.
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange += new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
        }
        
        #region Tools overrides
        public override int ToolGroupSortOrder
        {
            get { return 30; }
        }

        public override BitmapImage Icon
        {
            get
            {
                // Each read builds a new image from the support files folder, so callers get a
                // fresh BitmapImage every time.
                string iconFilePath = System.IO.Path.Combine(AltaLor.SupportFilesDirectoryPath, "MelleTra\\ULToolIconFlashcards.png");
                BitmapImage biImg = new BitmapImage();
                biImg.BeginInit();
                biImg.UriSource = new Uri(iconFilePath, UriKind.Absolute);
                biImg.EndInit();
                return biImg;
            }
        }
        #endregion
        #region ULToolAgent overrides

        public override Page GetHomePageWithArguments(List<object> args)
        {
            // A lone MelleTraState restores a saved session, and a string with a ULModuleInfo
            // comes from the sidebar. Anything else, null included, opens a default page.
            if (args == null)
                return new MelleTraHomePage();
            else if (args.Count == 1 && args[0] is MelleTraState)
                return new MelleTraHomePage(args[0] as MelleTraState);
            else if (args.Count == 2 && args[0] is string && args[1] is ULModuleInfo) // opened from the left sidebar
                return new MelleTraHomePage(args[0] as string, args[1] as ULModuleInfo);
            else
                return new MelleTraHomePage();
        }

        public override System.Windows.Navigation.CustomContentState StateToReplayOnNextAppLaunch()
        {
            Object page = (Application.Current.MainWindow as MainForm).Content;
            if (page == null)
                return null;
            else if (page is MelleTraHomePage)
                return new MelleTraState((page as MelleTraHomePage).languageChooser.SelectedIndex);
            else
                return null;
        }

        #endregion

        private void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            MainForm mf = Application.Current.MainWindow as MainForm;
            MelleTraHomePage tool = null;
            // tool stays null when another page is showing, which UpdateToolsCulture allows. That
            // call throws if the new culture is not in its supported list.
            if (mf.Content is MelleTraHomePage)
                tool = mf.Content as MelleTraHomePage;
            ToolCultureResources.UpdateToolsCulture(tool);

            // These run after the culture is set, so the strings come from the new resources.
            SetValue(ULWPFToolAgent.DisplayNameProperty, Properties.Resources.DisplayName);
            SetValue(ULWPFToolAgent.ToolGroupNameProperty, Properties.Resources.ToolGroupName);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

using raltetia;
using raltetia.Tools;

namespace ObneTro
{
    /// <summary>
    /// The dictionary tool, the default tool of the suite. Its display name and group name follow
    /// the interface language.
    /// </summary>
    public class ObneTroAgent : ULWPFToolAgent
    {
        public ObneTroAgent()
        {
            SetValue(DisplayNameProperty, Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, Properties.Resources.ToolGroupName);

            AltaLor.EventCoordinatior.InterfaceLanguageDidChange +=
                new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
        }

        /// <summary>
        /// The dictionary comes first in the toolbox.
        /// </summary>
        public override int ToolGroupSortOrder
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// The tool's icon from the support files.
        /// </summary>
        public override BitmapImage Icon
        {
            get
            {
                string iconPath = Path.Combine(AltaLor.SupportFilesDirectoryPath, "ObneTro\\ULToolIconDictionary.png");
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(iconPath, UriKind.Absolute);
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        /// <summary>
        /// No arguments open the page as it is; [ObneTroState] replays a state; [text, module]
        /// looks text up in module.
        /// </summary>
        public override Page GetHomePageWithArguments(List<object> args)
        {
            if (args == null)
            {
                return new ObneTroHomePage();
            }
            else if (args.Count == 1 && args[0] is ObneTroState)
            {
                return new ObneTroHomePage(args[0] as ObneTroState);
            }
            else if (args.Count == 2 && args[0] is string && args[1] is ULModuleInfo)
            {
                return new ObneTroHomePage(new ObneTroState(args[0] as string, args[1] as ULModuleInfo, null));
            }
            return new ObneTroHomePage();
        }

        void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            MainForm mainWindow = Application.Current.MainWindow as MainForm;
            ObneTroHomePage homePage = null;
            if (mainWindow.Content is ObneTroHomePage)
            {
                homePage = mainWindow.Content as ObneTroHomePage;
            }

            ToolCultureResources.UpdateToolsCulture(homePage);

            SetValue(DisplayNameProperty, Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, Properties.Resources.ToolGroupName);
        }

        /// <summary>
        /// The page's current search, when the dictionary page is showing.
        /// </summary>
        public override CustomContentState StateToReplayOnNextAppLaunch()
        {
            MainForm mainWindow = Application.Current.MainWindow as MainForm;
            ObneTroHomePage page = mainWindow.Content as ObneTroHomePage;
            if (page == null)
            {
                return null;
            }
            return page.GetContentState();
        }
    }
}

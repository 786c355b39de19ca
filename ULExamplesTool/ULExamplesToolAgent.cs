/*
 * Connects the tool to the host application: it sets the display and group names from localized
 * resources, reports sort order 70 and an icon loaded from the support-files directory, and builds
 * the home page from navigation arguments. It subscribes to the host's interface-language event;
 * on a change it updates the tool's resource culture through
 * ToolCultureResources.UpdateToolsCulture, which throws for cultures outside its list, and then
 * re-reads both names. When the app is closing it saves only the language chooser's selected
 * index, and only if this tool's page is the main window's content.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

using System.IO;

using Microsoft.Win32;

using raltetia;
using raltetia.Tools;

namespace ULExamplesTool
{
    class ULExamplesToolAgent : ULWPFToolAgent
    {
        public ULExamplesToolAgent()
        {
            // Both names are read once here, in the culture current at construction; the
            // language-change handler below sets them again after the culture moves.
            SetValue(DisplayNameProperty, ULExamplesTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULExamplesTool.Properties.Resources.ToolGroupName);

            raltetia.AltaLor.EventCoordinatior.
                InterfaceLanguageDidChange +=
                new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
        }

        public override int ToolGroupSortOrder
        {
            get
            {
                return 70;
            }
        }

        public override System.Windows.Media.Imaging.BitmapImage Icon
        {
            get
            {
                // The relative part is joined to the support-files directory; the result must be
                // absolute, or the UriKind.Absolute constructor below throws UriFormatException.
                var iconPath = Path.Combine
                    (
                        AltaLor.SupportFilesDirectoryPath, "ULExamplesTool\\ULToolIconWebUsageExamples.png"
                    );

                // A new BitmapImage is built on every read, with UriSource set between BeginInit
                // and EndInit.
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(iconPath, UriKind.Absolute);
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Arguments are matched by shape: null gives a plain page; exactly one ULExamplesToolState
        /// gives a page that replays it after its first load; exactly one string becomes the search
        /// word; an empty list, two items or any other type falls through to a plain page.
        /// </summary>
        public override Page GetHomePageWithArguments(List<Object> args)
        {
            if (args == null)
            {
                return new ULExamplesToolHomePage();
            }
            else if (args.Count == 1 && args[0] is ULExamplesToolState)
            {
                var state = args[0] as ULExamplesToolState;
                return new ULExamplesToolHomePage(state);
            } 
            else if (args.Count == 1 && args[0] is String)
            {
                var searchWord = args[0] as String;
                return new ULExamplesToolHomePage(searchWord);
            }

            return new ULExamplesToolHomePage();
        }

        void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as raltetia.MainForm;
            // This stays null when another tool's page is showing, and UpdateToolsCulture then
            // only sets the culture without navigating or refreshing a page.
            ULExamplesToolHomePage homePage = null;
            if (mainWindow.Content is ULExamplesToolHomePage)
            {
                homePage = mainWindow.Content as ULExamplesToolHomePage;
            }

            ToolCultureResources.UpdateToolsCulture(homePage);

            // These run only if UpdateToolsCulture did not throw, so the names are re-read in the
            // new resource culture.
            SetValue(DisplayNameProperty, ULExamplesTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULExamplesTool.Properties.Resources.ToolGroupName);
        }

        public override CustomContentState StateToReplayOnNextAppLaunch()
        {
            var mainWindow = Application.Current.MainWindow as raltetia.MainForm;
            var content = mainWindow.Content;

            // Null means nothing is saved for replay on the next launch.
            if (content == null)
            {
                return null;
            }
            
            if (content is ULExamplesToolHomePage)
            {
                var homepage = content as ULExamplesToolHomePage;
                // Only the chooser index is kept; the order of entries built by
                // PopulateLanguageMenu decides what that index means.
                var state = new ULExamplesToolState(homepage.languageChooser.SelectedIndex);

                return state;
            }
            else
            {
                return null;
            }
        }
    }
}

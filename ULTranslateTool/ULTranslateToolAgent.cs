/*
 * Registers the translation tool with the host and supplies its localized names, sort order and
 * icon. It builds the home page, optionally seeded with saved state, and snapshots the selected
 * dictionary index for the next launch. On an interface language change it updates the tool
 * culture and then re-reads its names. It passes the home page to that update only when that page
 * is what the main window is showing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

using raltetia;
using raltetia.Tools;

namespace ULTranslateTool
{
    class ULTranslateToolAgent : ULWPFToolAgent
    {

        public ULTranslateToolAgent()
        {
            // These strings are read from Resources once here, so the language-change handler must
            // set them again or they keep the old culture's text.
            SetValue(DisplayNameProperty, ULTranslateTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULTranslateTool.Properties.Resources.ToolGroupName);
            AltaLor.EventCoordinatior.InterfaceLanguageDidChange +=
                new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
        }

        public override int ToolGroupSortOrder
        {
            get
            {
                return 60;
            }
        }

        public override BitmapImage Icon
        {
            get
            {
                // A new BitmapImage is built from the support-files path on every read of Icon.
                String iconPath = System.IO.Path.Combine(AltaLor.SupportFilesDirectoryPath, "ULTranslateTool\\ULToolIconWebTranslation.png");
                BitmapImage iconImage = new BitmapImage();
                iconImage.BeginInit();
                iconImage.UriSource = new Uri(iconPath, UriKind.Absolute);
                iconImage.EndInit();
                return iconImage;
            }
        }

        public override Page GetHomePageWithArguments(List<object> args)
        {
            if (args == null)
            {
                return new ULTranslateToolHomePage();
            }
            // Only a list holding exactly one ULTranslateToolState is used as replay state; an
            // empty list or any other shape gives a page with the default selection.
            if (args.Count == 1 && args[0] is ULTranslateToolState)
            {
                return new ULTranslateToolHomePage(args[0] as ULTranslateToolState);
            }

            return new ULTranslateToolHomePage();
        }

        private void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            MainForm mainWindow = Application.Current.MainWindow as MainForm;
            ULTranslateToolHomePage homePage = null;
            if (mainWindow.Content is ULTranslateToolHomePage)
                homePage = mainWindow.Content as ULTranslateToolHomePage;
            // homePage stays null when another page is shown, so only Resources.Culture changes
            // and no page navigates. An unsupported culture throws here, before the names below
            // are reset.
            ToolCultureResources.UpdateToolsCulture(homePage);
            SetValue(DisplayNameProperty, ULTranslateTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULTranslateTool.Properties.Resources.ToolGroupName);
        }

        public override CustomContentState StateToReplayOnNextAppLaunch()
        {
            MainForm mainWindow = Application.Current.MainWindow as MainForm;
            object content = mainWindow.Content;
            if (content == null)
            {
                return null;
            }

            if (content is ULTranslateToolHomePage)
            {
                ULTranslateToolHomePage homePage = content as ULTranslateToolHomePage;
                // The snapshot is only the chooser's index, e.g. 2 for the English–Italian entry
                // given the order PopulateLanguageMenu builds.
                return new ULTranslateToolState(homePage.languageChooser.SelectedIndex);
            }

            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using raltetia;
using raltetia.Tools;

namespace ULWordHuntTool {
    /// <summary>
    /// The word hunt tool's agent; its state opens it by this class name.
    /// </summary>
    public class ULWordHuntToolAgent : ULWPFToolAgent {
        /// <summary>
        /// Sets the names from the resources and follows interface language changes.
        /// </summary>
        public ULWordHuntToolAgent() {
            SetValue(DisplayNameProperty, ULWordHuntTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULWordHuntTool.Properties.Resources.ToolGroupName);

            AltaLor.EventCoordinatior.InterfaceLanguageDidChange += new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
        }

        /// <summary>
        /// Place of the tool in the toolbox.
        /// </summary>
        public override int ToolGroupSortOrder {
            get {
                return 40;
            }
        }

        /// <summary>
        /// The tool's icon from SupportFiles.
        /// </summary>
        public override BitmapImage Icon {
            get {
                var iconPath = Path.Combine(AltaLor.SupportFilesDirectoryPath, "ULWordHuntTool\\ULToolIconPowerSearch.png");

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(iconPath, UriKind.Absolute);
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Opens the page with a state to replay, or blank.
        /// </summary>
        public override Page GetHomePageWithArguments(List<Object> args) {
            if (args != null && args.Count == 1 && args[0] is ULWordHuntToolState) {
                return new ULWordHuntToolHomePage(args[0] as ULWordHuntToolState);
            }

            return new ULWordHuntToolHomePage();
        }

        void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e) {
            var mainWindow = Application.Current.MainWindow as MainForm;
            ULWordHuntToolHomePage homePage = mainWindow.Content as ULWordHuntToolHomePage;

            ToolCultureResources.UpdateToolsCulture(homePage);

            SetValue(DisplayNameProperty, ULWordHuntTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULWordHuntTool.Properties.Resources.ToolGroupName);
        }

        /// <summary>
        /// The state last searched (or shown) by the page, when the page is showing and the state
        /// has a module; Replay reads the module.
        /// </summary>
        public override CustomContentState StateToReplayOnNextAppLaunch() {
            var mainWindow = Application.Current.MainWindow as MainForm;
            var homePage = mainWindow.Content as ULWordHuntToolHomePage;
            if (homePage == null) {
                return null;
            }

            var state = homePage.GetContentState() as ULWordHuntToolState;
            if (state == null || state.Module == null) {
                return null;
            }
            return state;
        }
    }
}

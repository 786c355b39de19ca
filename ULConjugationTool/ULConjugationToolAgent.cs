using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using DALNETRA;
using raltetia;
using raltetia.Tools;

namespace ULConjugationTool
{
    /// <summary>
    /// The conjugation tool's agent; the dictionary tool opens it by this class name.
    /// </summary>
    public class ULConjugationToolAgent : ULWPFToolAgent
    {
        /// <summary>
        /// Sets the names from the resources and follows interface language changes.
        /// </summary>
        public ULConjugationToolAgent()
        {
            SetValue(DisplayNameProperty, ULConjugationTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULConjugationTool.Properties.Resources.ToolGroupName);

            AltaLor.EventCoordinatior.InterfaceLanguageDidChange += new InterfaceLanguageDidChangeHandler(EventCoordinatior_InterfaceLanguageDidChange);
        }

        /// <summary>
        /// Place of the tool in the toolbox.
        /// </summary>
        public override int ToolGroupSortOrder
        {
            get
            {
                return 20;
            }
        }

        /// <summary>
        /// The tool's icon from SupportFiles.
        /// </summary>
        public override BitmapImage Icon
        {
            get
            {
                var iconPath = Path.Combine(AltaLor.SupportFilesDirectoryPath, "ULConjugationTool\\ULToolIconConjugation.png");

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(iconPath, UriKind.Absolute);
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Opens the page with a state to replay, with a startup language, or blank.
        /// </summary>
        public override Page GetHomePageWithArguments(List<Object> args)
        {
            if (args != null && args.Count == 1 && args[0] is ULConjugationToolState)
            {
                return new ULConjugationToolHomePage(args[0] as ULConjugationToolState);
            }
            else if (args != null && args.Count == 1 && args[0] is DALNETRALanguage)
            {
                return new ULConjugationToolHomePage((DALNETRALanguage)args[0]);
            }

            return new ULConjugationToolHomePage();
        }

        void EventCoordinatior_InterfaceLanguageDidChange(object sender, InterfaceLangaugeChangedEventArgs e)
        {
            var mainWindow = Application.Current.MainWindow as MainForm;
            ULConjugationToolHomePage homePage = mainWindow.Content as ULConjugationToolHomePage;

            ToolCultureResources.UpdateToolsCulture(homePage);

            SetValue(DisplayNameProperty, ULConjugationTool.Properties.Resources.DisplayName);
            SetValue(ToolGroupNameProperty, ULConjugationTool.Properties.Resources.ToolGroupName);
        }

        /// <summary>
        /// The state last drawn by the page, when the page is showing.
        /// </summary>
        public override CustomContentState StateToReplayOnNextAppLaunch()
        {
            var mainWindow = Application.Current.MainWindow as MainForm;
            var homePage = mainWindow.Content as ULConjugationToolHomePage;
            if (homePage == null)
            {
                return null;
            }

            return homePage.GetContentState();
        }
    }
}

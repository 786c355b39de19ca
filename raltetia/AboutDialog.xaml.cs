/*
 * Shows the About window: it loads the credits page from the support-files directory into a frame,
 * shows the running assembly's version number and sets a localized title.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace raltetia
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        private string strVersion;
        public string CreditsFileName
        {
            get { return Properties.Resources.CreditsPath; }
        }

        public string CreditsFullPath
        {
            get { return Path.Combine(AltaLor.SupportFilesDirectoryPath, CreditsFileName); }
        }

        public AboutDialog()
        {
            InitializeComponent();
            // The Uri constructor needs an absolute path here and throws UriFormatException if the
            // combined path is relative.
            creditsFrame.Source = new Uri(CreditsFullPath);

            // Version.ToString() gives all four parts, e.g. 1.2.0.0.
            strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            versionNumber.Text = strVersion;
            this.Title = Properties.Resources.AboutLabel;
        }
    }
}

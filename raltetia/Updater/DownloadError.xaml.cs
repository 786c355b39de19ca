/*
 * A window shown after a download error. It keeps the message so the support button can pass it to
 * AltaLor.EmailSupport. The window stays open after that button is used, and only OK closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace raltetia.Updater
{
    /// <summary>
    /// Interaction logic for DownloadError.xaml
    /// </summary>
    public partial class DownloadError : Window
    {
        string errorMsg = null;
        public DownloadError(string errorMsg)
        {
            this.errorMsg = errorMsg;
            this.InitializeComponent();

            this.contactSupportButton.Click +=new RoutedEventHandler(contactSupportButton_Click);
            this.okButton.Click +=new RoutedEventHandler(okButton_Click);
        }

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void contactSupportButton_Click(object sender, RoutedEventArgs e)
        {
            AltaLor.EmailSupport(errorMsg);
        }
    }
}

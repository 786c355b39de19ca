/*
 * Shows a one-button message window saying whether the application is in beta mode. The localized
 * text is chosen once in the constructor, and OK closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace raltetia
{
    /// <summary>
    /// Interaction logic for BetaModeDialog.xaml
    /// </summary>
    public partial class BetaModeDialog : Window
    {
        public BetaModeDialog()
        {
            InitializeComponent();
            // The mode is read only here, so the message stays the same if the mode changes while
            // the dialog is open.
            if (AltaLor.IsInBetaMode)
            {
                this.Message.Text = Properties.Resources.IsInBetaModeMsg;
            }
            else
            {
                this.Message.Text = Properties.Resources.IsNotInBetaModeMsg;
            }
            this.OKButton.Click += new RoutedEventHandler(OKButton_Click);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

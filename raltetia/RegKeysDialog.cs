/*
 * Lists the modules returned by ULModuleInfo.ModuleInfosForRegistrationDisplay. It lets the user
 * buy a registration for the selected module, enter a key in a child dialog, or open the
 * dictionary download check. The buy button is hidden while the selected module is already
 * registered. Closing the dialog activates its owner, so an Owner must be set before it is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using raltetia.Tools;
using raltetia.Updater;

namespace raltetia
{
	#region RegKeysDialog class
	/// <summary>
	/// Interaction logic for RegKeysDialog.xaml
	/// </summary>
	public partial class RegKeysDialog : Window
	{
        public RegKeysDialog()
        {
            InitializeComponent();
            this.Title = raltetia.Properties.Resources.RegKeyPopupHeader;
			// Runs before enableEventHandling, so selecting the first item here does not go
			// through regKeyListView_SelectionChanged, and the buy button keeps its XAML
			// visibility.
			this.setRegKeyModuleList();
			this.enableEventHandling();
        }


		private void enableEventHandling()
		{
			this.regKeyListView.SelectionChanged += new SelectionChangedEventHandler(regKeyListView_SelectionChanged);
			this.buyButton.Click += new RoutedEventHandler(buyButton_Click);
			this.enterKeyButton.Click += new RoutedEventHandler(enterKeyButton_Click);
			this.moreDictionariesButton.Click += new RoutedEventHandler(moreDictionariesButton_Click);
			Closed += new EventHandler(RegKeysDialog_Closed);
		}


        private void regKeyListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((this.regKeyListView.SelectedItem as ULModuleInfo).IsRegistered)
                this.buyButton.Visibility = Visibility.Hidden;
            else
                this.buyButton.Visibility = Visibility.Visible;
        }


		private void RegKeysDialog_Closed(object sender, EventArgs e)
		{
			base.Owner.Activate();
		}


        private void moreDictionariesButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the dictionary download check (not the launch check), then closes this
            // dialog.
            UpdateChecker updateChecker = new UpdateChecker(false, true);
            updateChecker.Show();
            this.Close();
        }


        private void enterKeyButton_Click(object sender, RoutedEventArgs e)
        {
			var keysWindow = new AddKeyDialog(this);
			keysWindow.Owner = this;
			// ShowDialog blocks until the key dialog closes, and this window is its owner.
			keysWindow.ShowDialog();
        }


        private void buyButton_Click(object sender, RoutedEventArgs e)
        {
            // The checkout address is the store base, then the selected module's product code,
            // then a URL-encoded continue address.
            StringBuilder storeUrlString = new StringBuilder("https://www.cleverbridge.com/YOUR_CLIENT_ID/?scope=checkout&cart=");

            storeUrlString.Append((this.regKeyListView.SelectedItem as ULModuleInfo).StoreProductCode());
            storeUrlString.Append("&continueurl=http%3a%2f%2fwww.dictionary-vendor.example%2fen%2f&cookie=true");

            AltaLor.LaunchExternalWebBrowser(storeUrlString.ToString());
        }
		

        internal void setRegKeyModuleList()
        {	
            ObservableCollection<ULModuleInfo> installed = ULModuleInfo.ModuleInfosForRegistrationDisplay();
            regKeyListView.ItemsSource = installed;
            // When the list is reloaded after handlers are attached, reselecting the first item
            // also updates the buy button.
            this.regKeyListView.SelectedIndex = 0;
        }
	}
	#endregion
}

/*
 * A window that offers a list of updates and lets the user either start downloading them or defer.
 * The list and the isDownloadingModules flag are kept only to pass on to UpdateDownloader when the
 * user accepts. Declining just closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace raltetia.Updater
{
    /// <summary>
    /// Interaction logic for AutoUpdateNotification.xaml
    /// </summary>
	public partial class AutoUpdateNotification : Window
	{
		List<UpdateInfo> updates = null;
		private bool isDownloadingModules;

		public AutoUpdateNotification(List<UpdateInfo> updates, bool isDownloadingModules)
		{
			this.isDownloadingModules = isDownloadingModules;
			this.Title = Properties.Resources.DownloadPopupLabel;
            this.updates = updates;
            this.InitializeComponent();

            // The handlers are attached after InitializeComponent, because the buttons exist only
            // once the XAML has loaded.
            this.updateButton.Click +=new RoutedEventHandler(updateButton_Click);
            this.laterButton.Click +=new RoutedEventHandler(laterButton_Click);

           
        }

		void laterButton_Click(object sender, RoutedEventArgs e)
		{
			
            //all done
            this.Close();
        }

		void updateButton_Click(object sender, RoutedEventArgs e)
		{
			UpdateDownloader ud = new UpdateDownloader(updates, this.isDownloadingModules);
			ud.Show();
	
            this.Close();
        }

      

    }
}

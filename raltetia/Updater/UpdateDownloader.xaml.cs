/*
 * Runs the update window: the user ticks updates in a list, then the chosen ones are downloaded
 * one after another into a freshly recreated local updates folder. Each download's completion
 * handler starts the next one, and the shared currentUpdateListPosition index drives both the
 * per-item flags and the overall progress bar. After the last download and user confirmation, an
 * UpdateInstaller-type package, if one was chosen, is run silently first. Its exit code then
 * decides whether to continue. The final step writes an XML list of names and installer paths,
 * starts ULUpdateInstaller.exe beside the executing assembly, and shuts the application down.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Xml;

namespace raltetia.Updater
{
	/// <summary>
	/// Interaction logic for UpdateDownloader.xaml
	/// </summary>
	public partial class UpdateDownloader : Window
	{

		# region Private Members

		private List<UpdateInfo> updates;
		private WebClient client;
		private ObservableCollection<UpdateInfo> updatesToInstall;
		private int currentUpdateListPosition;
		private string errorMsg;
		private UpdateInfo updateInstallerUpdate;
		private string updatesDirectoryName = "updates";
		/// <summary>
		/// The directory and file names below are fixed values read only through these properties.
		/// </summary>
		private string UpdatesDirectoryName { get { return updatesDirectoryName; } }
		private string updateNamesFileName = "update-names.xml";
		private string UpdateNamesFileName { get { return updateNamesFileName; } }
		private string updatesDirectoryPath;
		private bool isDownloadingModules;
		#endregion

		protected MainForm mainWindow;
		/// <summary>
		/// Resolved lazily from Application.Current and cached, and null when the main window is
		/// not a MainForm.
		/// </summary>
		public MainForm MainWindow
		{
			get
			{
				if (mainWindow == null)
					mainWindow = Application.Current.MainWindow as MainForm;
				return mainWindow;
			}
		}
		public UpdateDownloader(List<UpdateInfo> updates, bool isDownloadingModules)
		{
			this.updates = updates;
			this.isDownloadingModules = isDownloadingModules;
			this.client = new WebClient();
			this.Title = raltetia.Properties.Resources.UpdaterHeader;
			InitializeComponent();
			// The list shows every offered update, and the Install flags set by the checkboxes
			// decide which ones are later downloaded.
			this.updatesListView.ItemsSource = updates;
			if (isDownloadingModules)
				this.updatesListView.View = this.Resources["DownloadingDictionariesGridView"] as GridView;
			else
				this.updatesListView.View = this.Resources["DownloadingUpdatesGridView"] as GridView;
			this.installButton.Click += installButton_Click;
			this.updatesListView.SelectionChanged += updatesListView_SelectionChanged;
			this.quitButton.Click += quitButton_Click;
			// Set after the handler is attached, so the first item's release notes load as soon as
			// the window opens.
			this.updatesListView.SelectedIndex = 0;
		}

		void quitButton_Click(object sender, RoutedEventArgs e)
		{
			// A cancelled download reaches the completion handler with Cancelled set, and that
			// handler then returns without reporting an error.
			if (this.client.IsBusy)
				client.CancelAsync();
			this.Close();
		}

		private void ContinueInstall()
		{
			// When an UpdateInstaller package was chosen, it is run silently with the UI culture
			// first. The main installer is started only from its exit handler.
			if (updateInstallerUpdate != null)
			{
				if (File.Exists(updateInstallerUpdate.DownloadedInstallerPath))
				{
					Process launchInstaller = new Process();
					// Without this setting, the Exited event would never be raised.
					launchInstaller.EnableRaisingEvents = true;
					launchInstaller.StartInfo.FileName = this.updateInstallerUpdate.DownloadedInstallerPath;
					launchInstaller.StartInfo.Arguments = "/SILENT /LANG=" + raltetia.Properties.Resources.Culture.Name;
					launchInstaller.Exited += launchInstaller_Exited;
					launchInstaller.Start();
				}
			}
			else
			{
				LaunchUpdateInstaller();
			}
		}
		/// <summary>
		/// Clears the main window's auto-updating flag, writes the list of downloaded installers,
		/// starts ULUpdateInstaller.exe with the culture name as its only argument, and ends the
		/// application.
		/// </summary>
		public void LaunchUpdateInstaller()
		{

			if (MainWindow != null)
			{
				MainWindow.isCurrentlyAutoUpdating = false;
			}
			// Write the XML file
			string updateXMLPath = Path.Combine(this.updatesDirectoryPath, this.UpdateNamesFileName);
			// The XML is written and closed before the installer process is started. Each Update
			// element holds a Name and an Installer path.
			XmlTextWriter writer = new XmlTextWriter(updateXMLPath, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;

			writer.WriteStartDocument();
			writer.WriteStartElement("Updates");
			foreach (UpdateInfo info in updatesToInstall)
			{
				writer.WriteStartElement("Update");
				writer.WriteStartElement("Name");
				writer.WriteString(info.Name);
				writer.WriteEndElement();
				writer.WriteStartElement("Installer");
				writer.WriteString(info.DownloadedInstallerPath);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
			Process launchMyInstaller = new Process();

			string uLExecutableDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
			uLExecutableDirectory = Path.GetDirectoryName(uLExecutableDirectory);
			string updaterPath = Path.Combine(uLExecutableDirectory, "ULUpdateInstaller.exe");
			Console.WriteLine(updaterPath);
			launchMyInstaller.StartInfo.FileName = updaterPath;
			StringBuilder arguments = new StringBuilder();
			arguments.Append(raltetia.Properties.Resources.Culture.Name);
			// The hotkey process is shut down before the application exits for the install.
			if ((raltetia.IPC.CommunicationSupervisor.HotKeyIsRunning()))
			{
				raltetia.IPC.CommunicationSupervisor.ShutdownTheHotkey();
			}
			launchMyInstaller.StartInfo.Arguments = arguments.ToString();
			launchMyInstaller.Start();
			// Close the application so we can install an update
			Application.Current.Shutdown();
		}

		void launchInstaller_Exited(object sender, EventArgs e)
		{
			// Exited is raised off the UI thread, so every branch below goes through the
			// Dispatcher before touching the window.
			int exitCode = (sender as Process).ExitCode;
			// Exit code 0 continues to the main installer, 5 just closes the window, and any other
			// code shows an error window.
			if (exitCode == 0)
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate() { this.LaunchUpdateInstaller(); });
			}
			else if (exitCode == 5)
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate() { this.Close(); });
			}
			else
			{
				this.Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate() { this.errorMsg = "There was an error while installing the updateInstaller Update"; DownloadError download = new DownloadError(this.errorMsg); download.Show(); this.Close(); });
			}
		}

		void updatesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			UpdateInfo selectedUpdate = (sender as ListView).SelectedItem as UpdateInfo;
			// An update without a release-notes address shows a blank page instead of the previous
			// item's notes.
			if (string.IsNullOrEmpty(selectedUpdate.ReleaseNotesURL))
				this.releaseNotesBrowser.NavigateToString("<html><head></head><body></body></html>");
			else
				this.releaseNotesBrowser.Navigate(new Uri(selectedUpdate.ReleaseNotesURL));
		}

		private void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			// The checkbox sits inside a row template, so the tree is walked up to its
			// ListViewItem, whose DataContext is the row's UpdateInfo.
			ListViewItem listViewItem = FindVisualParent<ListViewItem>(e.Source as CheckBox);
			if (listViewItem != null)
			{
				UpdateInfo thisUpdate = listViewItem.DataContext as UpdateInfo;
				thisUpdate.Install = true;
			}
		}
		private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			ListViewItem listViewItem = FindVisualParent<ListViewItem>(e.Source as CheckBox);
			if (listViewItem != null)
			{
				UpdateInfo thisUpdate = listViewItem.DataContext as UpdateInfo;
				thisUpdate.Install = false;
			}
		}

		void installButton_Click(object sender, RoutedEventArgs e)
		{
			// Rebuilds the selection on every click. If several checked items have type
			// "UpdateInstaller", the last one is kept.
			updatesToInstall = new ObservableCollection<UpdateInfo>();
			List<UpdateInfo> updatesInListView = this.updatesListView.ItemsSource as List<UpdateInfo>;
			foreach (UpdateInfo update in updatesInListView)
			{
				if (update.Install)
				{
					updatesToInstall.Add(update);
					if (update.Type == "UpdateInstaller")
						updateInstallerUpdate = update;
				}
			}
			// With nothing checked, a warning is shown and the window stays in its selection
			// state.
			if (updatesToInstall.Count() == 0)
			{
				MessageBox.Show(this, raltetia.Properties.Resources.UpdateNoCheckedWarning, raltetia.Properties.Resources.UpdaterHeader, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.None);
				return;
			}
			// Builds the path LocalApplicationData, then AltaLor.ApplicationDataDirectory, then
			// "updates". Deleting it first means no earlier files remain, and any failure opens an
			// error window and closes this one.
			this.updatesDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			this.updatesDirectoryPath = Path.Combine(this.updatesDirectoryPath, AltaLor.ApplicationDataDirectory);
			this.updatesDirectoryPath = Path.Combine(this.updatesDirectoryPath, this.UpdatesDirectoryName);
			// Delete and create the updates directory
			if (Directory.Exists(this.updatesDirectoryPath))
			{
				try
				{
					Directory.Delete(this.updatesDirectoryPath, true);
				}
				catch (Exception)
				{
					this.errorMsg = "There was an error while deleting update directory.\n";
					DownloadError download = new DownloadError(this.errorMsg);
					download.Show();
					this.Close();
					return;
				}
			}
			try
			{
				Directory.CreateDirectory(this.updatesDirectoryPath);
			}
			catch (Exception)
			{
				this.errorMsg = "There was an error while creating update directory.\n";
				DownloadError download = new DownloadError(this.errorMsg);
				download.Show();
				this.Close();
				return;
			}
			// End creating directory

			this.updaterInstructions.Visibility = Visibility.Collapsed;
			this.updatesListView.Visibility = Visibility.Collapsed;
			this.releaseNotesBrowser.Visibility = Visibility.Collapsed;
			this.installButton.Visibility = Visibility.Collapsed;
			this.sidePanel.Visibility = Visibility.Visible;
			this.downloadingGrid.Visibility = Visibility.Visible;
			this.quitButton.Content = raltetia.Properties.Resources.CancelButton;
			this.updaterHeader.Content = raltetia.Properties.Resources.DownloadingPopupLabel;
			this.currentUpdateListPosition = 0;
			updatesToInstall[currentUpdateListPosition].CurrentlyDownloading = true;
			client.DownloadFileCompleted += client_DownloadFileCompleted;
			client.DownloadProgressChanged += client_DownloadUpdateProgressChanged;
			this.listOfUpdates.ItemsSource = updatesToInstall;
			this.listOfUpdates.ItemTemplateSelector = new UpdateDisplaySelector();
			string updateURL = updatesToInstall[0].UpdateURL;
			// The local file name is the text after the last slash, so a URL ending in
			// /files/setup.exe is saved as setup.exe in the updates folder.
			string destinationFilePath = Path.Combine(updatesDirectoryPath, updateURL.Substring(updateURL.LastIndexOf("/") + 1));
			// The path is recorded before downloading because the installers and the XML list read
			// it later.
			updatesToInstall[0].DownloadedInstallerPath = destinationFilePath;
			client.DownloadFileAsync(new Uri(updateURL), destinationFilePath);
		}

		/// <summary>
		/// Downloads are chained: each successful completion marks the current item and starts the
		/// next one from currentUpdateListPosition. Only the last completion asks for confirmation.
		/// </summary>
		void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (e.Cancelled)
				return;
			if (e.Error != null)
			{
				// Any download error stops the whole sequence, and no later items are fetched.
				this.errorMsg = "There was an error while downloading " + updatesToInstall[currentUpdateListPosition].Name + "\n" + e.Error;
				DownloadError download = new DownloadError(this.errorMsg);
				download.Show();
				this.Close();
			}
			else
			{
				updatesToInstall[currentUpdateListPosition].IsDownloaded = true;
				updatesToInstall[currentUpdateListPosition].CurrentlyDownloading = false;
				if (currentUpdateListPosition < updatesToInstall.Count - 1)
				{
					currentUpdateListPosition++;
					updatesToInstall[currentUpdateListPosition].CurrentlyDownloading = true;
					UpdateDisplaySelector updateDisplaySelector = new UpdateDisplaySelector();
					// A fresh selector is assigned after the flags change so the list can pick
					// item templates again.
					this.listOfUpdates.ItemTemplateSelector = updateDisplaySelector;
					string updateURL = updatesToInstall[currentUpdateListPosition].UpdateURL;
					string destinationFilePath = Path.Combine(updatesDirectoryPath, updateURL.Substring(updateURL.LastIndexOf("/") + 1));
					updatesToInstall[currentUpdateListPosition].DownloadedInstallerPath = destinationFilePath;
					client.DownloadFileAsync(new Uri(updateURL), destinationFilePath);
				}
				else
				{
					UpdateDisplaySelector updateDisplaySelector = new UpdateDisplaySelector();
					this.listOfUpdates.ItemTemplateSelector = updateDisplaySelector;
					MessageBoxResult result = MessageBox.Show(this, raltetia.Properties.Resources.UpdateInstallConfirmationLabel, raltetia.Properties.Resources.UpdateInstallConfirmationCaption, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK, MessageBoxOptions.None);
					// OK proceeds to installing, and Cancel closes the window with the files left
					// in the updates folder.
					if (result.Equals(MessageBoxResult.OK))
						ContinueInstall();
					else
						this.Close();
				}
			}
		}

		void client_DownloadUpdateProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			currentDownloadProgressBar.Value = e.ProgressPercentage;
			if (e.ProgressPercentage > 0)
			{
				// Each update owns an equal share of the overall bar. For example, with 4 updates
				// the share is 25, so item index 2 at 40% gives 25×2 + 25×0.4 = 60. The index-0
				// branch is the same formula with the first term zero.
				double barChunk = (double)100 / updatesToInstall.Count;
				if (currentUpdateListPosition == 0)
				{
					totalDownloadProgressBar.Value = barChunk * ((double)e.ProgressPercentage / (double)100);
				}
				else
				{
					totalDownloadProgressBar.Value = (barChunk * currentUpdateListPosition) + (barChunk * ((double)e.ProgressPercentage / (double)100));
				}
			}
		}

		static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
		{
			// Starts with the object itself, so it is returned when it already is a T. Null is
			// returned when no ancestor matches.
			while (obj != null && !(obj is T))
			{
				obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
			}
			return obj as T;
		}

		/// <summary>
		/// A parameterless delegate type lets anonymous methods be passed to
		/// Dispatcher.BeginInvoke.
		/// </summary>
		private delegate void SimpleDelegate();
	}
}

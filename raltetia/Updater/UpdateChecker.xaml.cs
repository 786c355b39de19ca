/*
 * Runs an update check in a window: it downloads either the dictionary list or the application
 * update list as XML into the application data folder, then compares each entry with what is
 * installed. The download is started from a BackgroundWorker. Because the WebClient is created on
 * that worker thread, its progress and completion events are not raised on the UI thread, so every
 * UI change they make is posted through Dispatcher.BeginInvoke. When parsing ends, the temporary
 * file is deleted and the collected UpdateInfo list goes to an AutoUpdateNotification or an
 * UpdateDownloader. If nothing is found, a message box is shown. isAutoUpdating silences the
 * transfer-error and no-update messages, and isDownloadingModules chooses which list is fetched
 * and how it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Reflection;
using raltetia.Properties;
using raltetia.Tools;

namespace raltetia.Updater
{
    /// <summary>
    /// Interaction logic for UpdateChecker.xaml
    /// </summary>
    public partial class UpdateChecker : Window
    {
        # region Class Members
        /// <summary>
        /// Created on the worker thread by DownloadUpdateList and null until then, which is why the
        /// cancel handler checks it.
        /// </summary>
        private WebClient client;
        /// <summary>
        /// Full local path of the downloaded list. It is set before the download starts and read
        /// again on completion to load and then delete the file.
        /// </summary>
        private string updateListPath;
        private string errorMsg;
        private bool isAutoUpdating;
        private bool isDownloadingModules;
        /// <summary>
        /// Cached by the MainWindow property; read it through that property so the lazy lookup
        /// runs.
        /// </summary>
        protected MainForm mainWindow;
        #endregion

        private delegate void SimpleDelegate();

        public MainForm MainWindow
        {
            get
            {
                // Looked up on first use and then cached. The as cast gives null when the
                // application's main window is not a MainForm, and a null result is looked up
                // again on the next call.
                if (mainWindow == null)
                {
                    mainWindow = Application.Current.MainWindow as MainForm;
                }
                return mainWindow;
            }
        }

        public UpdateChecker(bool isAutoUpdating, 
                             bool isDownloadingModules)
        {
            // Both flags are stored before the worker starts because DownloadUpdateList and the
            // completion handler read them from other threads.
            this.isAutoUpdating = isAutoUpdating;
            this.isDownloadingModules = isDownloadingModules;
            this.Title = raltetia.Properties.Resources.UpdaterHeader;
            InitializeComponent();
            // Use the BackgroundWorker to download
            // the list of updates in a way which 
            // allows the GUI to respond while we
            // wait for the data to download.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler
                (worker_DoWork);
            worker.RunWorkerCompleted += new 
                RunWorkerCompletedEventHandler
                (worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
            updateSearchCancel.Click += new
                RoutedEventHandler(updateSearchCancel_Click);
        }

        /// <summary>
        /// Fires as soon as DownloadUpdateList returns, which is right after DownloadFileAsync
        /// begins the transfer, not when it ends. So this marks the switch from searching to
        /// downloading, giving the bar a 0 to 100 range that the progress handler then fills.
        /// </summary>
        void worker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // Indicate that the updates
            // are being downloaded.
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.IsIndeterminate = false;
            updateSearchLabel.Text = 
                raltetia.Properties.Resources.UpdateListDownloadLabel;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so nothing here touches the window's controls. An
        /// exception thrown inside ends DoWork and is passed to RunWorkerCompleted in e.Error.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            DownloadUpdateList();
        }

        void updateSearchCancel_Click(object sender, RoutedEventArgs e)
        {
            // If the worker has not yet created the client, only the window closes. A cancelled
            // transfer reaches the completion handler with Cancelled set, and that handler returns
            // at once because the window is already closed.
            if (client != null)
                client.CancelAsync();
            this.Close();
        }

        private void DownloadUpdateList()
        {
            client = new WebClient();

            client.DownloadFileCompleted += new
                AsyncCompletedEventHandler(client_DownloadUpdateListFileCompleted);

            #region URL and File Path Settings
            // Set up the client to download the list of
            // updates.
            client.DownloadProgressChanged += new
                DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            string location;
            // Four addresses are possible: the beta or the regular base address, followed by
            // datasets.xml for dictionaries or Updates/WinAppUpdates.xml for application
            // components.
            if (isDownloadingModules)
            {
                if (AltaLor.IsInBetaMode)
                {
                    location = Settings.Default.BetaUpdateBaseAddress + "datasets.xml";
                }
                else
                {
                    location = Settings.Default.UpdateBaseAddress + "datasets.xml";
                }
            }
            else
            {
                if (AltaLor.IsInBetaMode)
                {
                    location = Settings.Default.BetaUpdateBaseAddress + "Updates/WinAppUpdates.xml";
                }
                else
                {
                    location = Settings.Default.UpdateBaseAddress + "Updates/WinAppUpdates.xml";
                }
            }
            Uri uri = new Uri(location);
            updateListPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            updateListPath = Path.Combine(updateListPath, AltaLor.ApplicationDataDirectory);
            if (!Directory.Exists(updateListPath))
            {
                Directory.CreateDirectory(updateListPath);
            }

            // Store the XML from the update server under its own file name.
            updateListPath = Path.Combine(updateListPath, location.Substring(location.LastIndexOf("/") + 1));
            #endregion
            client.DownloadFileAsync(uri, 
                updateListPath);
        }

        /// <summary>
        /// Raised off the UI thread, so the percentage is posted to the dispatcher before it
        /// touches the progress bar.
        /// </summary>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate
            {
                progressBar.Value = 
                    e.ProgressPercentage;
            });
        }

        void client_DownloadUpdateListFileCompleted(object sender,
            AsyncCompletedEventArgs e)
        {
            // The checks run in order: a cancel returns silently, a transfer error reports and
            // closes, a file that fails to load reports and closes, and only then are the entries
            // read.
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                // An automatic check stays silent and just closes the window. A manual check first
                // shows a DownloadError worded for the list that was requested.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate
                {
                    if (!isAutoUpdating)
                    {
                        if (isDownloadingModules)
                        {
                            errorMsg = "There was an error while downloading the list of additional dictionaries.";
                        }
                        else
                        {
                            errorMsg = "There was an error while downloading the list of updates.";
                        }
                        DownloadError de = new DownloadError(errorMsg);
                        de.Show();
                    }
                    this.Close();
                });
                return;
            }
            //Create a list to hold the updates.
            List<UpdateInfo> updates =
                new List<UpdateInfo>();
            XmlDocument updateXml = new XmlDocument();
            // With no resolver, Load does not fetch DTDs or external entities that the downloaded
            // file refers to.
            updateXml.XmlResolver = null;
            try
            {
                updateXml.Load(updateListPath);
            }
            catch (Exception)
            {
                // Unlike the transfer error above, this message is the same for both lists and is
                // shown even during an automatic check.
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate
                {
                    errorMsg = "There was an error while trying to read the list of updates";
                    DownloadError de = new DownloadError(errorMsg);
                    de.Show();
                    this.Close();
                });
                return;
            }
            if (isDownloadingModules)
            {
                /* This cycles through all of the available dictionaries
                 * and checks if has been downloaded. If it hasn't been
                 * then it is added to the list of downloads
                 * and can be seen in the UpdateDownloader. */

                // Make sure the modules hash is full.
                ULModuleInfo.ModuleInfosForDisplay(false, true);
                // Localized child elements are chosen by the two-letter language of the current
                // culture; for example, en gives ./DisplayText/en. When that element is missing,
                // the file name is shown instead.
                string displayTextPath = "./DisplayText/" +
                    AltaLor.GetCurrentCulture().TwoLetterISOLanguageName;

                /* This is the list of nodes which contains a list of
                 * all of the available dictionaries. */
                var dictionaries = updateXml.SelectNodes("//Dictionary");

                String releaseNotePathString = "./ReleaseNotesURL/" +
                    AltaLor.GetCurrentCulture().TwoLetterISOLanguageName;
                /* Cycle through all of the available dictionaries and
                 * create an UpdateInfo containing the update information. */
                foreach (System.Xml.XmlNode update in dictionaries)
                {
                    // FileName and DownloadURL are required. If either is missing,
                    // SelectSingleNode returns null and reading InnerText throws.
                    string fileName = update.SelectSingleNode("./FileName").InnerText;
                    // A dictionary counts as installed when its file name is a key in
                    // DictionarySizes. Only absent ones are offered, through the three-argument
                    // UpdateInfo that carries no version or size.
                    if (!AltaLor.DictionarySizes.ContainsKey(fileName))
                    {
                        /* The dictionary was not already downloaded. */
                        XmlNode displayText = update.SelectSingleNode(displayTextPath);
                        string updateDisplayName = displayText != null ? displayText.InnerText : fileName;
                        string downloadURL = update.SelectSingleNode("./DownloadURL").InnerText;
                        string releaseNotesURL = null;
                        var releaseNotePath = update.SelectSingleNode(releaseNotePathString);
                        if (releaseNotePath != null)
                        {
                            releaseNotesURL = releaseNotePath.InnerText;
                        }
                        updates.Add(new UpdateInfo(updateDisplayName, downloadURL, releaseNotesURL));
                    }
                }
            }
            else
            {
                #region Checking for needed updates.
                /* This will look at the downloaded XML and cycle through
                 * looking for any which need to be updated. It will check
                 * to see if the version info is greater than the installed
                 * version. The main application is treated specially.*/
                var components = updateXml.SelectNodes("//Component");
                // Same culture-based lookup as the dictionary branch, here on DisplayName, falling
                // back to Name.
                string displayNamePath = "./DisplayName/" +
                    AltaLor.GetCurrentCulture().TwoLetterISOLanguageName;
                string releaseNotePathString = "./ReleaseNotesURL/" +
                    AltaLor.GetCurrentCulture().TwoLetterISOLanguageName;
                foreach (XmlNode readComponent in components)
                {
                    #region Getting data from XML object
                    // Name, DisplaySize, Size, UpdateURL, Type and Version are required, and
                    // Version must parse as a System.Version such as 2.1.0.5.
                    string name = readComponent.SelectSingleNode("./Name").InnerText;
                    XmlNode displayName = readComponent.SelectSingleNode(displayNamePath);
                    string updateDisplayName = displayName != null ? displayName.InnerText : name;
                    string displaySize = readComponent.SelectSingleNode("./DisplaySize").InnerText;
                    string size = readComponent.SelectSingleNode("./Size").InnerText;
                    XmlNode releaseNotes = readComponent.SelectSingleNode(releaseNotePathString);
                    string releaseNotesURL = releaseNotes != null ? releaseNotes.InnerText : null;
                    string downloadURL = readComponent.SelectSingleNode("./UpdateURL").InnerText;
                    string type = readComponent.SelectSingleNode("./Type").InnerText;
                    Version version = new Version(readComponent.SelectSingleNode("./Version").InnerText);
                    #endregion
                    // Each type is compared against a different installed value, and a Type string
                    // that matches none of the four is skipped.
                    if (type == "Tool")
                    {
                        // A tool is offered only if it is already present in ToolVersions and its
                        // installed version compares as older than the listed one.
                        if (AltaLor.ToolVersions.ContainsKey(name))
                        {
                            int compareResult =
                                AltaLor.ToolVersions[name].CompareTo(version);
                            if (compareResult == -1)
                            {
                                UpdateInfo update = new UpdateInfo(updateDisplayName,
                                    version.ToString(), size, displaySize, 
                                    releaseNotesURL, downloadURL, type);
                                updates.Add(update);
                            }
                        }
                    }
                    else if (type == "Application")
                    {
                        int compareResult =
                        Assembly.GetExecutingAssembly().GetName().Version
                            .CompareTo(version);
                        if (compareResult == -1)
                        {
                            UpdateInfo update = new UpdateInfo(updateDisplayName,
                                    version.ToString(), size, displaySize, 
                                    releaseNotesURL, downloadURL, type);
                            updates.Add(update);
                        }
                    }
                    else if (type == "UpdateInstaller")
                    {
                        // The installer is looked for as ULUpdateInstaller.exe in the same folder
                        // as the entry assembly's file.
                        string appEntryPath = Assembly.GetEntryAssembly().Location;
                        appEntryPath = Path.GetDirectoryName(appEntryPath);
                        string installerPath = Path.Combine(appEntryPath,
                            "ULUpdateInstaller.exe");
                        AssemblyName updateAssemblyName = null;
                        Version updateInstallerVersion = null;
                        try
                        {
                            // If the installer is missing or unreadable, GetAssemblyName throws
                            // and the version stays null, so no installer update is offered.
                            updateAssemblyName = AssemblyName.GetAssemblyName(installerPath);
                        }
                        catch (Exception)
                        {
                            // Don't care about if this happens.
                        }
                        if (updateAssemblyName != null)
                        {
                            updateInstallerVersion = updateAssemblyName.Version;
                        }
                        if (updateInstallerVersion != null &&
                            updateInstallerVersion.CompareTo(version) == -1)
                        {
                            UpdateInfo update = new UpdateInfo(updateDisplayName,
                                    version.ToString(), size, displaySize, 
                                    releaseNotesURL, downloadURL, type);
                            updates.Add(update);
                        }
                    }
                    else if (type == "Data")
                    {
                        /* This is used to handle when the user downloads a
                         * newer version of a dictionary dataset after their's has
                         * been retired. If that has happened then the size of the
                         * datasets (which have been saved) will not match. */
                        if (AltaLor.DictionarySizes.ContainsKey(name))
                        {
                            // Double.Parse reads Size using the current culture. Any difference
                            // from the stored size, larger or smaller, counts as an update; for
                            // example, a stored 1200 against a listed 1250 gives -1 and is added.
                            // Datasets that are not installed are never offered here.
                            int compareResult =
                                AltaLor.DictionarySizes[name].CompareTo(Double.Parse(size));
                            if (compareResult != 0)
                            {
                                UpdateInfo update = new UpdateInfo(updateDisplayName,
                                    version.ToString(), size, displaySize,
                                    releaseNotesURL, downloadURL, type);
                                updates.Add(update);
                            }
                        }
                    }
                }
                #endregion
            }
            /* If the file is still there, we need to clean it up. */
            try
            {
                File.Delete(updateListPath);
            }
            catch (Exception)
            {
                /* This is a non-critical exception
                 * so we'll just leave it in the file 
                 * system. */
            }

            /* Now we set up the next window and close this one. */
            if (updates.Count > 0)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate
                {
                    // An automatic check shows the notification and clears the main window's
                    // isCurrentlyAutoUpdating flag, which this class clears nowhere else.
                    if (isAutoUpdating)
                    {
                        /* Show a notification in the bottom right hand
                         * corner as it does in Mac OS X. */
                        AutoUpdateNotification au = new AutoUpdateNotification(updates, isDownloadingModules);
                        au.Show();
                        MainWindow.isCurrentlyAutoUpdating = false;
                    }
                    else
                    {
                        UpdateDownloader ud = new UpdateDownloader(updates, isDownloadingModules);
                        ud.Show();
                    }
                    this.Close();
                });
            }
                /* We came but there aren't any updates,
                 * so we'll notify the user if they are 
                 * interested in updating. */
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, (SimpleDelegate)delegate
                {
                    // An automatic check that finds nothing closes without any message.
                    if (!isAutoUpdating)
                    {
                        MessageBoxButton button = MessageBoxButton.OK;
                        string messageBoxText;
                        if (isDownloadingModules)
                        {
                            messageBoxText = raltetia.Properties.Resources.AllDictionariesInstalled;
                        }
                        else
                        {
                            messageBoxText = raltetia.Properties.Resources.NoUpdatesLabel;
                        }
                        string caption = raltetia.Properties.Resources.UpdaterHeader;
                        MessageBoxImage icon = MessageBoxImage.Asterisk;
                        MessageBoxResult defaultResult = MessageBoxResult.OK;
                        MessageBoxOptions options = MessageBoxOptions.None;
                        // With this window as owner, the call blocks until the box is dismissed,
                        // so the window closes only after the user acknowledges the message.
                        MessageBox.Show(this, messageBoxText, caption, 
                            button, icon, defaultResult, options);
                        this.Close();
                    }
                    this.Close();
                });
            }
        }
    }
}

/*
 * Preferences window that loads the update, interface language and hotkey settings from AltaLor
 * when constructed and writes them back when OK is clicked. Hotkey combo box items are mapped to
 * Keys values by comparing their text with two localized mouse-click labels and otherwise parsing
 * the text as a Keys name, and loading and saving use the same mapping. After saving, OK starts,
 * retargets or shuts down the separate hotkey process. It then checks the matching language menu
 * item on the main window and refreshes the main window's status bar. Cancel closes without saving
 * anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using raltetia.IPC;
using System.Windows.Forms;
using System.Windows.Threading;

using Microsoft.Win32;

namespace raltetia
{
    public partial class PreferencesDialog : Window
    {
        protected MainForm mainWindow;

        public MainForm MainWindow
        {
            get
            {
                // Resolved on first use. If the application's main window is not a MainForm, the
                // field stays null and is looked up again on the next access.
                if (mainWindow == null)
                {
                    mainWindow = System.Windows.Application.Current.MainWindow as MainForm;
                }
                return mainWindow;
            }
        }

        public PreferencesDialog()
        {
			InitializeComponent();

            this.Title = raltetia.Properties.Resources.PreferencesLabel;
            if(AltaLor.CheckForUpdatesAtLaunch)
                this.updatePreference.IsChecked = true;
            else
                this.updatePreference.IsChecked = false;

            
            interfaceLanguageCombobox.SelectedItem = AltaLor.GetCurrentCulture();
            
			SelectCorrectHotkeySettings();

			okButton.Click += new RoutedEventHandler(okButton_Click);
            cancelButton.Click += new RoutedEventHandler(cancelButton_Click);
        }


        private void SelectCorrectHotkeySettings()
        {
            foreach (ComboBoxItem item in this.hotKeyShortcutBox.Items)
            {
                Keys key = Keys.None;
                if (item.Content.ToString() == raltetia.Properties.Resources.HotkeyCtrlRClick)
                {
                    key = Keys.RButton;
                }
                else if(item.Content.ToString() == raltetia.Properties.Resources.HotkeyAltLClick)
                {
                    key = Keys.LButton;
                }
                else
                {
                    // Any item text other than the two mouse-click labels must be a Keys member
                    // name, or Enum.Parse throws.
                    key = (Keys)Enum.Parse(typeof(Keys), item.Content.ToString());
                }

                // If no item matches the stored hotkey, the combo box keeps whatever selection it
                // already had.
                if (key == AltaLor.CurrentHotkeyPref)
                {
                    this.hotKeyShortcutBox.SelectedItem = item;
                    break;
                }
            }
            this.enableHotkeyPreference.IsChecked = AltaLor.runHotkeyAtStartup;
        }


        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            AltaLor.CheckForUpdatesAtLaunch = this.updatePreference.IsChecked.Value;

            String keys = (this.hotKeyShortcutBox.SelectedItem as ComboBoxItem).Content.ToString();
            if (keys == raltetia.Properties.Resources.HotkeyCtrlRClick)
            {
                AltaLor.CurrentHotkeyPref = Keys.RButton;
            }
            else if (keys == raltetia.Properties.Resources.HotkeyAltLClick)
            {
                AltaLor.CurrentHotkeyPref = Keys.LButton;
            }
            else
            {
                AltaLor.CurrentHotkeyPref = (Keys)Enum.Parse(typeof(Keys), keys);
            }

			// A null, indeterminate checkbox state is stored as false.
			if (this.enableHotkeyPreference.IsChecked != null)
				AltaLor.runHotkeyAtStartup = this.enableHotkeyPreference.IsChecked.Value;
			else
				AltaLor.runHotkeyAtStartup = false;

            AltaLor.Save();

            this.ResetHotkey();

			// set the language menuitem to be checked
			foreach (System.Windows.Controls.MenuItem item in this.MainWindow.languageMenuItem.Items)
			{
				// Object == is a reference comparison, so a menu item is checked only if its
				// DataContext is the very object selected in the language combo box.
				if (item.DataContext == interfaceLanguageCombobox.SelectedItem)
				{
					item.IsChecked = true;
					break;
				}
			}
            // Runs after AltaLor.Save, so the status bar shows the hotkey that was just stored.
            this.MainWindow.SetStatusBarHotkeyPreference();
			this.Close();
        }

        /// <summary>
        /// Reads the checkbox directly rather than AltaLor.runHotkeyAtStartup; okButton_Click has
        /// just set both to the same value.
        /// </summary>
        private void ResetHotkey()
        {
			// check that the checkbox is checked for run at startup 
			if (this.enableHotkeyPreference.IsChecked != null
				&& this.enableHotkeyPreference.IsChecked.Value == true)
			{
				// check to see if hotkey is running
				if (CommunicationSupervisor.HotKeyIsRunning())
				{
					// if so inform hotkey of new hotkey preference
					CommunicationSupervisor.ChangeCurrentHotKey(AltaLor.CurrentHotkeyPref);
				}
				else
				{
					// if the hotkey is not running then start it
					FileInfo hotkeyApp = AltaLor.GetHotkeyAssembly();
					// The key is passed as its Keys name; for example, choosing the first
					// mouse-click label passes "RButton".
					Process.Start(hotkeyApp.FullName, AltaLor.CurrentHotkeyPref.ToString());
				}
			}
            else
            {
                if (CommunicationSupervisor.HotKeyIsRunning())
                {
                    CommunicationSupervisor.ShutdownTheHotkey();
                }
            }
        }
    }
}

/*
 * WPF application that runs with no main window, as a system tray process listening for a global
 * hotkey. Startup quits early when saved preferences turn off the hotkey at startup, or when
 * another instance already holds the singleton server. Otherwise it keeps the process alive until
 * an explicit shutdown, picks the hotkey, builds the tray icon and starts listening. Exit releases
 * the channel and hides the icon. Every tray menu item shares one click handler that dispatches on
 * the item's Name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using TortaRo.Properties;
using System.Windows.Forms;
using raltetia;
using TortaRo.IPC;

namespace TortaRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Resolved once at startup by GetHotkey; also read when the tray menu's info text is
        /// built.
        /// </summary>
        public Keys CurrentHotkey;
        public NotifyIcon trayIcon = null;
        /// <summary>
        /// Filled through the out parameter of InitAsSingletonServer.
        /// </summary>
        CommunicationSupervisor supervisor;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
        }

        /// <summary>
        /// Determine the hotkey, create and show the system tray icon, and START LISTENING...
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // first thing...
            var state = AltaLorState.Load();
            // A null state counts as no saved preferences, so startup goes on.
            if (state != null && !state.RunHotkeyAtStartup)
            {
                this.Shutdown();
                return;
            }

            bool weAreFirst = CommunicationSupervisor.InitAsSingletonServer(out supervisor);
            if (!weAreFirst)
            {
                this.Shutdown();
                return;
            }
            // Needed because the app has no window: under OnLastWindowClose it could end without
            // Shutdown being called. The earlier Shutdown calls run before this switch.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Must come before InitSystemTrayIcon, whose info item shows CurrentHotkey.
            CurrentHotkey = this.GetHotkey(e, state);
            InitSystemTrayIcon();
            HotKey.StartHotkeyListening(CurrentHotkey);
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            CommunicationSupervisor.UnRegisterChannel(); 
            // Hiding the icon on exit stops a stale icon staying in the tray.
            if (trayIcon != null)
                trayIcon.Visible = false;
        }

        /// <summary>
        /// Command line arguments take precedence over preferences.
        /// </summary>
        private Keys GetHotkey(StartupEventArgs e, AltaLorState state)
        {
            // Only exactly one argument is tried. Enum.Parse is case-sensitive here: "F5" gives
            // Keys.F5, while "f5" or "Banana" throws, is swallowed and falls through to the
            // preference.
            if (e.Args.Length == 1)
            {
                try
                {
                    Keys key = (Keys)Enum.Parse(typeof(Keys), e.Args[0]);
                    return key;
                }
                catch (Exception)
                {
                } 
            }

            // Keys.None means no preference was saved.
            if (state != null && state.CurrentHotkeyPref != Keys.None)
                return state.CurrentHotkeyPref;

            return Keys.F2;
        }

        /// <summary>
        /// Initialize and add the system tray icon for this application.
        /// </summary>
        private void InitSystemTrayIcon()
        {
            #region Notification Menu

            ContextMenu Context = new ContextMenu();

            MenuItem HotkeyName = new MenuItem();
            HotkeyName.Name = "hotkeyInfo";
            // Mouse buttons are shown as their Ctrl+right-click and Alt+left-click resource
            // strings rather than the raw enum name.
            if(CurrentHotkey == Keys.RButton)
                HotkeyName.Text = TortaRo.Properties.Resources.SystemTrayMenuHotkey + ": " + TortaRo.Properties.Resources.HotkeyCtrlRClick;
            else if(CurrentHotkey == Keys.LButton)
                HotkeyName.Text = TortaRo.Properties.Resources.SystemTrayMenuHotkey + ": " + TortaRo.Properties.Resources.HotkeyAltLClick;
            else
                HotkeyName.Text = TortaRo.Properties.Resources.SystemTrayMenuHotkey + ": " + CurrentHotkey.ToString();
            // Display only; disabling it means it never raises Click.
            HotkeyName.Enabled = false;

            MenuItem Show = new MenuItem();
            Show.Name = "show";
            Show.Text = TortaRo.Properties.Resources.SystemTrayMenuShow;
            // Show and Exit share TrayIconClick, so each Name must match a case in its switch.
            Show.Click += new EventHandler(TrayIconClick);

            MenuItem Exit = new MenuItem();
            Exit.Name = "exit";
            Exit.Text = TortaRo.Properties.Resources.SystemTrayMenuExit;
            Exit.Click += new EventHandler(TrayIconClick);

            Context.MenuItems.AddRange(new MenuItem[] { HotkeyName, Show, Exit });

            #endregion

            #region NotifyIcon and its dependents

            trayIcon = new NotifyIcon();
            trayIcon.ContextMenu = Context;
            trayIcon.Icon = new System.Drawing.Icon(Path.Combine(AltaLor.SupportFilesDirectoryPath, "ul_windows_all.ico"));
            trayIcon.Text = "Valdavan";
            trayIcon.Visible = true;

            trayIcon.MouseDoubleClick += new MouseEventHandler(trayIcon_MouseDoubleClick);
            #endregion
        }

        void trayIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }


        /// <summary>
        /// Notification tray icon's menu click event
        /// </summary>
        void TrayIconClick(object sender, EventArgs e)
        {
            // The cast assumes the sender is a MenuItem, since only menu items subscribe.
            switch ((sender as MenuItem).Name)
            {
                case "hotkeyInfo":
                    break;
                case "exit":
                    Shutdown();
                    break;
                case "show":
                    CommunicationSupervisor.LaunchValdavan(null);
                    break;
                default:
                    // Any menu item whose Name has no case here throws when clicked.
                    throw new Exception("Unknown menu item.");

            }

        }

    }
}

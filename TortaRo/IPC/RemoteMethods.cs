using System;
using System.Windows;
using System.Windows.Forms;

namespace TortaRo.IPC
{
    /// <summary>
    /// The methods Valdavan calls on TortaRo over IPC. Remoting calls arrive off the UI thread, so
    /// each method invokes synchronously on the WPF dispatcher.
    /// </summary>
    public class RemoteMethods : MarshalByRefObject
    {
        /// <summary>
        /// Ends TortaRo.
        /// </summary>
        public void Shutdown()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(System.Windows.Application.Current.Shutdown));
        }

        /// <summary>
        /// Listens for newKey instead of the current hotkey and shows it in the tray menu.
        /// </summary>
        public void ChangeCurrentHotKey(Keys newKey)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action<Keys>(DoChangeCurrentHotKey), newKey);
        }

        private static void DoChangeCurrentHotKey(Keys newKey)
        {
            App app = (App)System.Windows.Application.Current;
            app.CurrentHotkey = newKey;
            HotKey.StopHotkeyListening();
            HotKey.StartHotkeyListening(newKey);

            MenuItem hotkeyInfo = app.trayIcon.ContextMenu.MenuItems["hotkeyInfo"];
            if (newKey == Keys.RButton)
                hotkeyInfo.Text = TortaRo.Properties.Resources.SystemTrayMenuHotkey + ": " + TortaRo.Properties.Resources.HotkeyCtrlRClick;
            else if (newKey == Keys.LButton)
                hotkeyInfo.Text = TortaRo.Properties.Resources.SystemTrayMenuHotkey + ": " + TortaRo.Properties.Resources.HotkeyAltLClick;
            else
                hotkeyInfo.Text = TortaRo.Properties.Resources.SystemTrayMenuHotkey + ": " + newKey.ToString();
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using raltetia.Tools;

namespace TortaRo.IPC
{
    /// <summary>
    /// Keeps TortaRo to a single instance, serves the RemoteMethods that Valdavan calls to change
    /// the hotkey or shut TortaRo down, and launches Valdavan.
    /// </summary>
    public class CommunicationSupervisor
    {
        private static string mutexName = "ValdavanVersion7Hotkey";
        private static string channelName = "ValdavanVersion7HotkeyChannel";
        private static IpcServerChannel serverChannel = null;
        private Mutex singletonMutex;

        /// <summary>
        /// If no other instance of TortaRo is running, sets up the IPC channel Valdavan connects to.
        /// </summary>
        /// <returns>True, if no other instance of TortaRo was already running.</returns>
        public static bool InitAsSingletonServer(out CommunicationSupervisor newSupervisor)
        {
            bool status = false;
            Mutex localMutex = null;
            try
            {
                localMutex = new Mutex(true, CommunicationSupervisor.mutexName, out status);
            }
            catch (Exception)
            {
                status = false;
            }
            if (status)
            {
                newSupervisor = new CommunicationSupervisor(localMutex);
            }
            else
            {
                newSupervisor = null;
            }
            return status;
        }

        /// <summary>
        /// Removes the server channel registered by InitAsSingletonServer.
        /// </summary>
        public static void UnRegisterChannel()
        {
            if (serverChannel != null)
            {
                ChannelServices.UnregisterChannel(serverChannel);
                serverChannel = null;
            }
        }

        /// <summary>
        /// Starts raltetia.exe from TortaRo's folder. Without text it only starts (or brings up)
        /// Valdavan; with text it asks for a hotkey search in the module the dictionary tool's
        /// chooser starts on.
        /// </summary>
        /// <param name="text">The text to look up, or null.</param>
        public static void LaunchValdavan(string text)
        {
            string valdavanPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "raltetia.exe");
            ObservableCollection<ULModuleInfo> mis = String.IsNullOrEmpty(text) ? null : ULModuleInfo.ModuleInfosForDisplay(true, true);
            if (mis == null || mis.Count == 0)
            {
                Process.Start(valdavanPath);
                return;
            }

            // Quoted by the command-line rules: backslashes before a quote, or at the end, doubled.
            string quoted = Regex.Replace(text, "(\\\\*)\"", "$1$1\\\"");
            quoted = "\"" + Regex.Replace(quoted, "(\\\\+)\\z", "$1$1") + "\"";
            ULModuleInfo mi = mis[0];
            Process.Start(valdavanPath, "hotkeySearch " + quoted + " " + (int)mi.SearchLanguage + " " + (int)mi.TranslationLanguage + " " + mi.Product);
        }

        private CommunicationSupervisor(Mutex aMutex)
        {
            this.singletonMutex = aMutex;
            serverChannel = new IpcServerChannel(CommunicationSupervisor.channelName);
            ChannelServices.RegisterChannel(serverChannel, true);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteMethods), typeof(RemoteMethods).Name, WellKnownObjectMode.Singleton);
        }
    }
}

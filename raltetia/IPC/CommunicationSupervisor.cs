using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting;
using DALNETRA;
using System.Windows.Threading;
using raltetia.Tools;

namespace raltetia.IPC
{
	/// <summary>
	/// This class is responsible for preventing launching more than
	/// one Valdavan and keeping the single instance up to date
	/// with communications from other instances.  CommunicationSupervisor
	/// uses IPC to communicate with other processes.  One of the methods 
	/// defined by CommunicationSupervisor, "InitAsSingletonServer," returns
	/// true if the current instance of Valdavan has no other instances
	/// running on the computer.
	/// </summary>
	internal class CommunicationSupervisor : IDisposable
	{
        private static string mutexName = "ValdavanVersion7";
        private static string channelName = "ValdavanVersion7Channel";
        private static string channelObjectUrl = "ipc://" + channelName + "/" + typeof(RemoteMethods).Name;
        private Mutex singletonMutex;
        private bool disposed;

		#region WindowsMessages
		public const int WM_APP = 0x8000; // => 32768 decimal.
		public const int WM_PASTE = 0x0302;
		public const int ULM_HELLO							= (WM_APP + 1);	// 32769
		public const int ULM_ARE_LANGUAGES_AVAILABLE		= (WM_APP + 2);	// 32770
		public const int ULM_GETSEARCHLANGUAGE				= (WM_APP + 3);	// 32771
		public const int ULM_GETTRANSLATIONLANGUAGE			= (WM_APP + 4);	// 32772
		public const int ULM_SETLANGUAGES					= (WM_APP + 5);	// 32773
		public const int ULM_REGISTER						= (WM_APP + 6);	// 32774
		public const int ULM_SYSTRAY_NOTIFY					= (WM_APP + 7);	// 32775
		public const int ULM_UPDATER_RESULTS                = (WM_APP + 100);  // 32868
		public const int ULM_UPDATE_DOWNLOAD_PROGRESS       = (WM_APP + 101);  // 32869
		public const int ULM_EVIL_KEY_DISCOVERED            = (WM_APP + 102);  // 32870
		public const int ULM_SET_PROGRESS_POSITION			= (WM_APP + 103);  // 32871
		public const int ULM_SET_PROGRESS_EXPLANATION		= (WM_APP + 104);  // 32872
		public const int ULM_PROGRESS_CANCELED              = (WM_APP + 105);  // 32873
		public const int ULM_REGEX_SEARCH_COMPLETE          = (WM_APP + 200);  // 32968
		public const int ULM_CONTINUE_REGEX_SEARCH          = (WM_APP + 201); // 32969
		public const int ULM_ENABLE_HOTKEY					= (WM_APP + 13);   // 32781
		public const int ULM_QUIT                           = (WM_APP + 14);   // 32782
		public const int ULM_SET_HOTKEY						= (WM_APP + 15);   // 32783
		public const int ULM_SPLITTER_SKINNING				= (WM_APP + 52);	// 32820
		public const int ULM_LIST_BOX_SKINNING				= (WM_APP + 53);	// 32821
		#endregion

		/// <summary>
		/// This method should be called once before using any other CommunicationSupervisor
		/// methods.  If no other instance of Valdavan is running on the computer, it
		/// will set up IPC channels so that future launches of Valdavan can communicate
		/// with this one.
		/// </summary>
		/// <returns>True, if no other instance of Valdavan was already running on the computer.</returns>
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
			if (localMutex != null)
				localMutex.Close();
			newSupervisor = null;
		}
			return status;
		}

		/// <summary>
		/// Sends a single-word search phrase -- plus a specification of
		/// the search and translation languages -- from an instance of Valdavan
		/// launched from the hotkey or from top-level WinForms) to an already running
		/// instance of Valdavan.
		/// </summary>
		/// <param name="text">A single-word search phrase</param>
		public static void TellServerToDoASearch(string text, ULModuleInfo mi)
		{
			IpcClientChannel clientChannel = new IpcClientChannel();
			ChannelServices.RegisterChannel(clientChannel, true);
			RemotingConfiguration.RegisterWellKnownClientType(typeof(RemoteMethods), CommunicationSupervisor.channelObjectUrl);
			RemoteMethods remoteFunctions = new RemoteMethods();
			remoteFunctions.DoDictionaryLookup(text, mi);
		}

		/// <summary>
		/// Sends a message to an already running instance of Valdavan asking it to
		/// bring itself to the top of the Z-order.
		/// </summary>
		public static void BringServerToFront()
		{
			IpcClientChannel clientChannel = new IpcClientChannel();
			ChannelServices.RegisterChannel(clientChannel, true);
			RemotingConfiguration.RegisterWellKnownClientType(typeof(RemoteMethods), CommunicationSupervisor.channelObjectUrl);
			RemoteMethods remoteFunctions = new RemoteMethods();
			remoteFunctions.BringToFront();
		}

        /// <summary>
        /// Sends a message to TortaRo.exe to kill itself.
        /// </summary>
        public static void ShutdownTheHotkey()
        {
            FileInfo hotkeyAssemblyFile = AltaLor.GetHotkeyAssembly();
            Assembly hotkeyRoutineAssembly = Assembly.LoadFile(hotkeyAssemblyFile.FullName);
            Type hotkeyFunctions = hotkeyRoutineAssembly.GetType("TortaRo.IPC.RemoteMethods");
            if (hotkeyClientChannel == null)
            {
                hotkeyClientChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(hotkeyClientChannel, true);
                RemotingConfiguration.RegisterWellKnownClientType(hotkeyFunctions, "ipc://ValdavanVersion7HotkeyChannel/RemoteMethods");
            }

            ConstructorInfo remoteMethodConstructor = hotkeyFunctions.GetConstructor(new Type[0]);
            object remoteMethods = remoteMethodConstructor.Invoke(new object[0]);
            MethodInfo shutdownMethod = hotkeyFunctions.GetMethod("Shutdown");
            try
            {
                shutdownMethod.Invoke(remoteMethods, new object[0]);
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException is System.Runtime.Remoting.RemotingException)
                {
                    // Expected exception, the service config messes up things.
                }
                else
                {
                    throw e;
                }
            }
        }

        private static IpcClientChannel hotkeyClientChannel = null;
                
        
        /// <summary>
        /// The first time Valdavan launches TortaRo, the hotkey value is whatever the registry says.  But
        /// the user can go into Valdavan's options window and change the hotkey.  This method lets
        /// the running TortaRo know which key to listen for.
        /// </summary>
        /// <param name="newKey">The key to listen for.</param>
        public static void ChangeCurrentHotKey(Keys newKey)
        {
            FileInfo hotkeyAssemblyFile = AltaLor.GetHotkeyAssembly();
            Assembly hotkeyRoutineAssembly = Assembly.LoadFile(hotkeyAssemblyFile.FullName);
            Type hotkeyFunctions = hotkeyRoutineAssembly.GetType("TortaRo.IPC.RemoteMethods");
            if (hotkeyClientChannel == null)
            {
                hotkeyClientChannel = new IpcClientChannel();
                ChannelServices.RegisterChannel(hotkeyClientChannel, true);
                RemotingConfiguration.RegisterWellKnownClientType(hotkeyFunctions, "ipc://ValdavanVersion7HotkeyChannel/RemoteMethods");
            }

            ConstructorInfo remoteMethodConstructor = hotkeyFunctions.GetConstructor(new Type[0]);
            object remoteMethods = remoteMethodConstructor.Invoke(new object[0]);
            MethodInfo changeKeyMethod = hotkeyFunctions.GetMethod("ChangeCurrentHotKey");
            changeKeyMethod.Invoke(remoteMethods, new object[] { newKey });
        }

        /// <summary>
        /// This method returns true if no other instances of Valdavan are running.
        /// It is used to suppress the hotkey in instances of Valdavan launched from
        /// the hotkey -- allowing only one instance of the hotkey (yet multiple instances
        /// of Valdavan).  It also allows suppression of the hotkey -- thus allowing
        /// only one instance of Valdavan to be running at once.  This method should
        /// be used in conjunction with the InitAsSingletonServer() method.
        /// </summary>
        /// <returns>True, if no other instance of Valdavan is running.</returns>
        public static bool ThisInstanceIsAlone()
        {
            Process p = Process.GetCurrentProcess();
            string processName = p.ProcessName;
            bool isAlone = Process.GetProcessesByName(processName).Length == 1;
            return isAlone;
        }

        /// <summary>
        /// Tests whether TortaRo.exe is running.
        /// </summary>
        /// <returns>True, if TortaRo.exe is running.</returns>
        public static bool HotKeyIsRunning()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (p.ProcessName.Contains("TortaRo"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This method can be used right after calling HotkeyIsRunning
        /// to get the process object for the running Hotkey instance.
        /// </summary>
        /// <returns>The first running TortaRo.exe process</returns>
        public static Process GetHotKeyProcess()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                if (p.ProcessName.Contains("TortaRo"))
                {
                    return p;
                }
            }
            return null;
        }

		/// <summary>
		/// Hack to allow IDisposable to work.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Take yourself off the finalization queue to prevent finalization code 
			// for this object from executing a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Hack to allow IDisposable to work (by closing
		/// the singleton mutex).
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					if (this.singletonMutex != null)
					{
						this.singletonMutex.Close();
					}
				}
				this.disposed = true;
			}
		}

		~CommunicationSupervisor()
		{
			Dispose(false);
		}

		public static IntPtr HandleWndProcMessage(int msg, IntPtr wParam, IntPtr lParam)
		{
			IntPtr result = IntPtr.Zero;
			if (msg > CommunicationSupervisor.WM_APP || msg == CommunicationSupervisor.WM_PASTE)
			{
				switch (msg) {
					case WM_PASTE:
					{
						Console.WriteLine("WM_PASTE");
						if (System.Windows.Clipboard.ContainsText())
						{
							Console.WriteLine("(WM_PASTE) clipboard: " + System.Windows.Clipboard.GetText());
						}
						else
						{
							Console.WriteLine("(WM_PASTE) clipboard: [empty]");
						}
						break;
					}
					// Tells us that Valdavan Hotkey just got launched
					case ULM_HELLO: {
						Console.WriteLine("ULM_HELLO");
						break;
					}
					case ULM_ARE_LANGUAGES_AVAILABLE: {
						Console.WriteLine("ULM_ARE_LANGUAGES_AVAILABLE");
						break;
					}
					case ULM_GETSEARCHLANGUAGE: {
						Console.WriteLine("ULM_GETSEARCHLANGUAGE");
						break;
					}
					case ULM_GETTRANSLATIONLANGUAGE: {
						Console.WriteLine("ULM_GETTRANSLATIONLANGUAGE");
						break;
					}
					case ULM_SETLANGUAGES: {
						Console.WriteLine("ULM_SETLANGUAGES");
						result = CommunicationSupervisor.OnULM_SETLANGUAGES(wParam, lParam);
						break;
					}
					case ULM_REGISTER: {
						Console.WriteLine("ULM_REGISTER");
						break;
					}
					case ULM_SYSTRAY_NOTIFY: {
						Console.WriteLine("ULM_SYSTRAY_NOTIFY");
						break;
					}
					case ULM_ENABLE_HOTKEY: {
						Console.WriteLine("ULM_ENABLE_HOTKEY");
						break;
					}
					case ULM_QUIT: {
						Console.WriteLine("ULM_QUIT");
						break;
					}
					case ULM_SET_HOTKEY: {
						Console.WriteLine("ULM_SET_HOTKEY");
						break;
					}
					case ULM_SPLITTER_SKINNING: {
						Console.WriteLine("ULM_SPLITTER_SKINNING");
						break;
					}
					case ULM_LIST_BOX_SKINNING: {
						Console.WriteLine("ULM_LIST_BOX_SKINNING");
						break;
					}
					case ULM_UPDATER_RESULTS: {
						Console.WriteLine("ULM_UPDATER_RESULTS");
						break;
					}
					case ULM_UPDATE_DOWNLOAD_PROGRESS: {
						Console.WriteLine("ULM_UPDATE_DOWNLOAD_PROGRESS");
						break;
					}
					case ULM_EVIL_KEY_DISCOVERED: {
						Console.WriteLine("ULM_EVIL_KEY_DISCOVERED");
						break;
					}
					case ULM_SET_PROGRESS_POSITION: {
						Console.WriteLine("ULM_SET_PROGRESS_POSITION");
						break;
					}
					case ULM_SET_PROGRESS_EXPLANATION: {
						Console.WriteLine("ULM_SET_PROGRESS_EXPLANATION");
						break;
					}
					case ULM_PROGRESS_CANCELED: {
						Console.WriteLine("ULM_PROGRESS_CANCELED");
						break;
					}
					case ULM_REGEX_SEARCH_COMPLETE: {
						Console.WriteLine("ULM_REGEX_SEARCH_COMPLETE");
						break;
					}
					case ULM_CONTINUE_REGEX_SEARCH: {
						Console.WriteLine("ULM_CONTINUE_REGEX_SEARCH");
						break;
					}
					default: {
						break;
					}	
				}
			}

			return result;
		}

		private static IntPtr OnULM_SETLANGUAGES(IntPtr wParam, IntPtr lParam)
		{
			DALNETRALanguage searchLanguage = (DALNETRALanguage)(int)wParam;
			DALNETRALanguage transLanguage = (DALNETRALanguage)(int)lParam;

			ObservableCollection<ULModuleInfo> mis = ULModuleInfo.ModuleInfosForDisplay(true, true);
			ULModuleInfo theRightOne = null;
			foreach (ULModuleInfo mi in mis)
			{
				// Found match for both.
				if (mi.SearchLanguage == searchLanguage && mi.TranslationLanguage == transLanguage)
				{
					theRightOne = mi;
					break;
				}
					// The module matches the search language, no translation language
					// was requested and the module is not reversible.
				else if (searchLanguage == mi.SearchLanguage && 
					transLanguage == DALNETRALanguage.kULNeutralLanguage && mi.IsReversible == false)
				{
					theRightOne = mi;
					break;
				}
					// This is the only thing that is found, but is a match for the searchLanguage
				else if(mi.SearchLanguage == searchLanguage)
				{
					theRightOne = mi;
				}
			}
			
			
			List<object> stateInfo = new List<object>();
			if (theRightOne != null)
			{
				stateInfo.Add("");
				stateInfo.Add(theRightOne);
			}
			AltaLor.NavigateToToolsHomepage("ObneTroAgent", null, stateInfo);
			// we're done
			if (System.Windows.Clipboard.ContainsText())
			{
				Console.WriteLine("(set languages) clipboard: " + System.Windows.Clipboard.GetText());
			}
			else
			{
				Console.WriteLine("(set languages) clipboard: [empty]");
			}
			return new IntPtr(1);
		}

		private CommunicationSupervisor(Mutex aMutex)
		{
			if (aMutex == null)
			{
				throw new ArgumentNullException();
			}
			this.singletonMutex = aMutex;
			IpcServerChannel channel = new IpcServerChannel(CommunicationSupervisor.channelName);
			ChannelServices.RegisterChannel(channel, true);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteMethods), typeof(RemoteMethods).Name, WellKnownObjectMode.Singleton);
		}
	}
}

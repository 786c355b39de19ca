/*
 * Starts the application as the single IPC server instance. When another instance already holds
 * that role, this one forwards its launch arguments to it, either as a search request or as a
 * bring-to-front request, then marks itself not to save and shuts down.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using raltetia.Tools;
using raltetia.IPC;

namespace raltetia
{
	public partial class App : Application
	{
		public String[] LaunchArgs;
		public bool doNotSave = false;
		private CommunicationSupervisor ipcSupervisor;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			if (!CommunicationSupervisor.InitAsSingletonServer(out ipcSupervisor))
			{
                string searchWord = null;
                ULModuleInfo moduleInfo = null;
                // pass the arguments to the server that was already running, and exit
                if (AltaLor.CheckLaunchArgsForSearch(e.Args, out searchWord, out moduleInfo))
                {
                    // Pass the word to search to the server
                   CommunicationSupervisor.TellServerToDoASearch(searchWord, moduleInfo);
                }
                else
                {
                    // Just tell the server to bring itself to the front
                    CommunicationSupervisor.BringServerToFront();
                }
				// Set before Shutdown so that the second instance, which is exiting, is flagged
				// not to save.
				doNotSave = true;
				this.Shutdown();
			}
			LaunchArgs = e.Args;
		}
	}
}

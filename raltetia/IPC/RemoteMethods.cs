/*
 * Exposes methods that code in another application domain or process can call through remoting.
 * Each call is passed to the WPF dispatcher, so the lookup or window activation runs on the UI
 * thread.
 */
using System;
using System.Windows;
using raltetia.Tools;

namespace raltetia.IPC
{
	public class RemoteMethods : MarshalByRefObject
	{
		public delegate void CauseDictionaryLookupDelegate(String searchText, ULModuleInfo moduleInfo);

        public delegate void ActivateDelegate();

		public void DoDictionaryLookup(String searchText, ULModuleInfo moduleInfo)
		{
			var del = new CauseDictionaryLookupDelegate(AltaLor.CauseDictionaryLookup);
			// Dispatcher.Invoke is synchronous, so the remote caller waits until
			// AltaLor.CauseDictionaryLookup has finished on the UI thread.
			Application.Current.Dispatcher.Invoke(del, new object[] { searchText, moduleInfo });
		}

        public void BringToFront()
        {
            var del = new ActivateDelegate(AltaLor.ActivateMainWindow);
            Application.Current.Dispatcher.Invoke(del, new object[] {  });
        }
	}
}

/*
 * Holds the user's window geometry, tool states, dictionary choices and option flags, and keeps
 * the whole object in one file under the local application data folder using BinaryFormatter. Save
 * writes the current instance, creating the folder if needed and replacing any earlier file. The
 * static Load reads that file back. Load returns null both when the file is absent and when it
 * cannot be deserialized, so callers must be ready to build a fresh instance, whose constructor
 * supplies the first-launch defaults.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Forms;

namespace raltetia
{
	/// <summary>
	/// BinaryFormatter requires this attribute, and it saves every instance field, including the
	/// auto-property backing fields. Every type held here, including the CustomContentState values,
	/// must also be serializable or Save throws.
	/// </summary>
	[Serializable]
	public class AltaLorState
	{
		public double windowTop;
		public double windowLeft;
		public double windowHeight;
		public double windowWidth;
		/// <summary>
		/// Because this field is static, it is not serialized. Save and Load both combine it with
		/// the same folder, which is how Load finds what Save wrote.
		/// </summary>
		private static string userDataFileName = "valdavan7.dat";
		/// <summary>
		/// The name of the ToolAgent that was most recently used
		/// </summary>
        public string NameOfMostRecentlyUsedToolAgent
        {
            get;
            set;
        }

        /// <summary>
        /// The state of the ToolAgent that was most recently used.
        /// </summary>
        public CustomContentState StateOfMostRecentlyUsedTool
        {
            get;
            set;
        }

	    /// <summary>
		/// Whether Klingon was the last used standard dictionary
		/// </summary>
		public bool KlingonIsLastUsedDictionary
		{
			get;
			set;
		}

		/// <summary>
		/// Whether Klingon was used in the last used Word Hunt dictionary
		/// </summary>
		public bool KlingonIsLastUsedWordHuntDictionary
		{
			get;
			set;
		}

		/// <summary>
		/// Whether Klingon was used in the last used Numbers dictionary
		/// </summary>
		public bool KlingonIsLastUsedNumbersDictionary
		{
			get;
			set;
		}


		/// <summary>
		/// Whether the toolbox opened when launched.
		/// </summary>
		public bool ToolboxOpenState
		{
			get;
			set;
		}

		/// <summary>
		/// User setting in Options, whether this automatically checks for updates when it's launched, or not.
		/// </summary>
		public bool CheckForUpdatesAtLaunch
		{
			get;
			set;
		}

		/// <summary>
		/// Another User setting in Options, whether to launch the system-wide hotkey when the Valdavan starts up.
		/// </summary>
		public bool RunHotkeyAtStartup
		{
			get;
			set;
		}

		/// <summary>
		/// The current culture that the Application is using to display resources.
		/// </summary>
		public string InterfaceCultureName
		{
			get;
			set;
		}

		/// <summary>
		/// Option to auto complete flash cards.
		/// </summary>
		public bool AutoCompleteFlashCards
		{
			get;
			set;
		}

		/// <summary>
		/// What the user wants as hot key.
		/// </summary>
		public Keys CurrentHotkeyPref
		{
			get;
			set;
		}

		/// <summary>
		/// All of the tools in the toolbox, and their saved states.
		/// </summary>
		public Dictionary<string, CustomContentState> ToolsLastStates
		{
			// The constructor does not set this, so it is null on a fresh instance until a caller
			// assigns a dictionary.
			get;
			set;
		}

		/// <summary>
		/// Whether the application runs in beta mode.
		/// </summary>
		public bool IsInBetaMode
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes the default settings explicitly.
		/// </summary>
		public AltaLorState()
		{
			this.CurrentHotkeyPref = System.Windows.Forms.Keys.None;	// implies data file has not been created
			this.RunHotkeyAtStartup = true;	// Default behavior for first launch
		}

		/// <summary>
		/// An instance method that saves the state of user settings to file on disk.
		/// </summary>
		public void Save()
		{
			string aPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			aPath = System.IO.Path.Combine(aPath, AltaLor.ApplicationDataDirectory);
			if (!Directory.Exists(aPath))
			{
				Directory.CreateDirectory(aPath);
			}
			aPath = System.IO.Path.Combine(aPath, userDataFileName);

			// FileMode.Create overwrites an existing file. The finally block closes the stream
			// even if Serialize throws, and that exception still reaches the caller.
			FileStream theFileStream = new FileStream(aPath, FileMode.Create);
			try
			{
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.Serialize(theFileStream, this);
			}
			finally
			{
				theFileStream.Close();
			}
		}

		/// <summary>
		/// A static method used (at a minimum) to load the state of user settings when
		/// Valdavan  launches.
		/// </summary>
		/// <returns></returns>
		public static AltaLorState Load()
		{
			string aPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			aPath = System.IO.Path.Combine(aPath, AltaLor.ApplicationDataDirectory);
			aPath = System.IO.Path.Combine(aPath, userDataFileName);
			// Unlike Save, Load never creates the folder. A missing file yields null, as on first
			// launch.
			if (!File.Exists(aPath))
			{
				return null;
			}
			BinaryFormatter binFormatter = new BinaryFormatter();
			// FileShare.Read lets other readers open the file while it is being deserialized.
			FileStream theFileStream = new FileStream(aPath, FileMode.Open, FileAccess.Read, FileShare.Read);
			AltaLorState theResult = null;
			try
			{
				// The "as" cast gives null if the file holds some other type, so that case also
				// ends in a null result.
				theResult = binFormatter.Deserialize(theFileStream) as AltaLorState;
			}
#pragma warning disable 168
			catch (Exception e)
#pragma warning restore 168
			{
				// something is wrong with the file, hosed.
			}
			finally
			{
				theFileStream.Close();
			}
			return theResult;
		}
	}

}

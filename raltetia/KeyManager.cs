/*
 * Stores a list of strings as numbered string values under a registry key named by
 * nameOfKeyRegistryKey, kept both under the local machine Software key and under the current user
 * hive. SaveKeyStrings writes the same list to each hive and reports success if either write
 * worked, so failing to write the machine hive still returns true when the user hive was written.
 * LoadKeyStrings reads both hives and merges them. Registry errors are caught and become null,
 * false or an empty list rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace raltetia
{
	static class KeyManager
	{
		static private string nameOfKeyRegistryKey = "SJBBB";
		static public bool SaveKeyStrings(string[] keyStrings)
		{
			bool returnValue = false;
			RegistryKey key = null;
			key = GetLocalMachineRegKey();
			if (key != null)
			{
				if (ActuallySave(keyStrings, key))
				{
					returnValue = true;
				}
				key.Close();
			}
			key = GetCurrentUserRegKey();
			if (key != null)
			{
				if (ActuallySave(keyStrings, key))
				{
					returnValue = true;
				}
				key.Close();
			}
			return returnValue;
		}

		static public string[] LoadKeyStrings()
		{
			List<string> lmKeys = null;
			List<string> userKeys = null;
			RegistryKey key = null;
			key = GetLocalMachineRegKey();
			if (key != null)
			{
				lmKeys = ActuallyLoad(key);
				key.Close();
			}
			key = GetCurrentUserRegKey();
			if (key != null)
			{
				userKeys = ActuallyLoad(key);
				key.Close();
			}
			// A missing or unreadable hive counts as empty so the merge can run. For example,
			// machine {A,B} and user {B,C} give {A,B,C}, with machine entries first.
			if (lmKeys == null)
			{
				lmKeys = new List<string>();
			}
			if (userKeys == null)
			{
				userKeys = new List<string>();
			}
			foreach (string aKey in userKeys)
			{
				if (!lmKeys.Contains(aKey))
				{
					lmKeys.Add(aKey);
				}
			}
			string[] returnValue = lmKeys.ToArray();
			return returnValue;
		}

		static private RegistryKey GetLocalMachineRegKey()
		{
			RegistryKey theKey = null;
			try
			{
				RegistryKey localMachineKey = Registry.LocalMachine;
				// If OpenSubKey returns null, the next call throws and the catch returns null.
				// Opening for write and creating both need write access to the machine hive.
				RegistryKey softwareKey = localMachineKey.OpenSubKey("Software", true);
				theKey = softwareKey.CreateSubKey(nameOfKeyRegistryKey);
			}
#pragma warning disable 168
			catch (Exception thrown)
#pragma warning restore 168
			{
				theKey = null;
			}
			return theKey;
		}


		static private RegistryKey GetCurrentUserRegKey()
		{
			RegistryKey theKey = null;
			try
			{
				RegistryKey currentUserKey = Registry.CurrentUser;
				// CreateSubKey opens the key if it exists and creates it otherwise, so loading can
				// also create an empty key.
				theKey = currentUserKey.CreateSubKey(nameOfKeyRegistryKey);
			}
#pragma warning disable 168
			catch (Exception thrown)
#pragma warning restore 168
			{
				theKey = null;
			}
			return theKey;
		}

		static private bool ActuallySave(string[] keyStrings, RegistryKey ulKey)
		{
			bool returnValue = true;
			try
			{
				// Let's get rid of anything currently in there:
				string[] oldValues = ulKey.GetValueNames();
				// Old values are removed first, so a shorter list leaves no stale entries and an
				// empty array clears the key.
				if (oldValues.Length > 0)
				{
					foreach (string theValue in oldValues)
					{
						ulKey.DeleteValue(theValue);
					}
				}
				// Now, if we're not deleting it, let's put the value(s) back in... 
				if (keyStrings.Length > 0)
				{
					for (int i = 0, j = keyStrings.Length; i < j; ++i)
					{
						// Values are named by index: ["x","y"] becomes "0"="x" and "1"="y".
						ulKey.SetValue(i.ToString(), keyStrings[i], RegistryValueKind.String);
					}
				}
			}
#pragma warning disable 168
			catch (Exception thrown)
#pragma warning restore 168
			{
				returnValue = false;
			}
			return returnValue;
		}

		static private List<string> ActuallyLoad(RegistryKey ulKey)
		{
			List<string> returnValue = new List<string>();
			try
			{
				string[] theValueNames = ulKey.GetValueNames();
				if (theValueNames.Length > 0)
				{
					string keyString;
					foreach (string s in theValueNames)
					{
						// Order follows GetValueNames, not the numeric names. A value that is not
						// a string makes this cast throw, and the catch then discards everything
						// already read.
						keyString = (string)ulKey.GetValue(s);
						returnValue.Add(keyString);
					}
				}
			}
#pragma warning disable 168
			catch (Exception thrown)
#pragma warning restore 168
			{
				returnValue.Clear();
			}
			return returnValue;
		}
		


	}
}

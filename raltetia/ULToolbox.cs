/*
 * Holds the tool agents found as plugins in an observable collection, which is refilled on
 * construction and by LoadTools. LoadAgents scans each .dll in the plugins directory and records
 * the highest version seen per assembly name in the shared AltaLor.ToolVersions table. It also
 * instantiates every concrete ULWPFToolAgent subclass that has a parameterless constructor. The
 * agents are sorted before being added, and GetAgentWithName finds them by short type name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using raltetia.Tools;
using System.IO;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Resources;
using raltetia.Updater;

namespace raltetia
{
	public class ULToolbox : ObservableCollection<ULWPFToolAgent>
	{
		// Constructor
		public ULToolbox()
		{
			LoadTools();
		}

		//--------------
		// Public methods

		public void LoadTools()
		{
			// Clearing first makes a reload replace the contents instead of appending a second set
			// of agents.
			Clear();
			List<ULWPFToolAgent> newAgents = LoadAgents();
			// The order comes from the agents' own comparison, and the collection receives them in
			// that order.
			newAgents.Sort();
			foreach (ULWPFToolAgent agent in newAgents)
			{
				Add(agent);
			}	
		}

		//--------------
		// Protected methods

		protected List <ULWPFToolAgent> LoadAgents() 
		{
			List <ULWPFToolAgent> toolAgents = new List<ULWPFToolAgent>();

			DirectoryInfo pluginsDir = AltaLor.PluginsDirectory;

			foreach (FileInfo fileInfo in pluginsDir.GetFiles()) 			// for each file in the plugins directory
			{
				if (fileInfo.Extension != ".dll")						// if entry is not a .dll
				{
					continue;
				}

				Assembly assembly = null;
				// Files that throw while loading as assemblies are skipped without any message.
				try
				{
					assembly = Assembly.LoadFrom(fileInfo.FullName);	// load the assembly at fileInfo (load-from context, as the resolve handler does)
				}
				catch (Exception)
				{
				}
				if (assembly != null)
				{
					String assemblyName = assembly.GetName().Name;
					bool isLanguagePairAvailable = false;
					// The ULKlingonDissector plugin is skipped when the data manager's query for
					// the American English to Klingon pair returns false.
					if ((assemblyName.Equals("ULKlingonDissector")) && (!AltaLor.DataManager.isLanguagePairAvailable(DALNETRA.DALNETRALanguage.kULAmericanEnglish, DALNETRA.DALNETRALanguage.kULKlingon, ref isLanguagePairAvailable)))
						continue;
					Version currentVersion = assembly.GetName().Version;
					if (AltaLor.ToolVersions.ContainsKey(assemblyName))
					{
						// Keeps the newer version. For example, a stored 1.2 compared with a
						// loaded 1.3 gives -1, so the entry becomes 1.3.
						if (AltaLor.ToolVersions[assemblyName].CompareTo(currentVersion) == -1)
							AltaLor.ToolVersions[assemblyName] = currentVersion;
					}
					else
						AltaLor.ToolVersions.Add(assembly.GetName().Name, assembly.GetName().Version);

					Type[] types = assembly.GetTypes();								// get the types defined in the assembly
					Type ToolAgentType = typeof(ULWPFToolAgent);							// get the type of ULWPFToolAgent
					Type[] argTypes = new Type[] { };									// make argument lists for ULWPFToolAgent constructor
					Object[] argValues = new Object[] { };
					foreach (Type newType in types)									// for each type defined in the assembly
					{	
						if (newType.IsSubclassOf(ToolAgentType) && !newType.IsAbstract && newType.GetConstructor(argTypes) != null)	//   if the type is a concrete subclass of ULWPFToolAgent with a parameterless constructor
						{	
							ConstructorInfo cinfo = newType.GetConstructor(argTypes);
							ULWPFToolAgent newAgent = (ULWPFToolAgent)cinfo.Invoke(argValues);	//     define a new tool agent of that sub-class type and store it in toolAgents
							toolAgents.Add(newAgent);	
						}
					}

				}
			}
			return toolAgents;	// return toolAgents
		}	

		public ULWPFToolAgent GetAgentWithName(string name)
		{
			foreach (ULWPFToolAgent agent in this)
			{
				// Compares the short class name, not the namespace-qualified one. The first match
				// wins, and null means no agent matched.
				if (agent.GetType().Name == name)
					return agent;
			}
			return null;
		}

	}	

}

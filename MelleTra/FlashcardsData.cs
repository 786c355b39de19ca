using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows;

using raltetia;

namespace MelleTra
{
	/* This static class handles all saving and reading of flashcards in the local data,
	 * as well as keeping track of them in the collection OCCards. The OC stands for
	 * "observable collection".
	 */
	internal static class FlashcardsData
	{
		
		//This is the observable collection from which
		//all flashcards are read.
		private static ObservableCollection<ULFlashcard> ocCards = null;
		/// <summary>
		/// Loaded from disk on first access. After Clear, the next access reloads the file and
		/// drops unsaved changes.
		/// </summary>
		private static ObservableCollection<ULFlashcard> OCCards
		{
			get
			{
				if (ocCards == null)
				{ //load the data, creating a new if it isn't there
					ocCards = Load();
				}
				
				return ocCards;
			}
		}
		
		//user's flashcards file name
		private static string userDataFileName = "valdavan7Flashcards.dat";
		
		//return the stored cards.
		public static ObservableCollection<ULFlashcard> StoredCards()
		{
			return OCCards;
		}
		
		//add a flashcard to the observable collection.
		public static void Add(ULFlashcard card)
		{
			OCCards.Add(card);
		}

		public static void Remove(ULFlashcard card)
		{
			OCCards.Remove(card);
		}
		
		public static int Count()
		{
			return OCCards.Count;
		}

		/// <summary>
		/// Matches on group name only, across all language modules.
		/// </summary>
		public static List<ULFlashcard> GetGroup(string groupName)
		{
			List<ULFlashcard> groupCards = new List<ULFlashcard>();
			for (int i = 0; i < OCCards.Count; i++)
			{
				if(OCCards[i].Group == groupName)
					groupCards.Add(OCCards[i]);
			}
			return groupCards;
		}
		
		//save the flashcards data
		public static void Save()
		{
			// Returns when nothing was loaded or the cache was cleared, so the file is not
			// overwritten with empty data.
			if (ocCards == null)
				return;
			
			// Written as a List, which is the type Load casts back to.
			List<ULFlashcard> list = new List<ULFlashcard>(OCCards);
			string fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			fileName = System.IO.Path.Combine(fileName, AltaLor.ApplicationDataDirectory);
			fileName = System.IO.Path.Combine(fileName, userDataFileName);
			// FileMode.Create truncates any existing file; the directory is created when missing.
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
			FileStream saveFile = new FileStream(fileName, FileMode.Create);
			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(saveFile, list);
			}
			finally
			{
				saveFile.Close();
			}
		}
		
		private static ObservableCollection<ULFlashcard> Load()
		{
			//create a local list
			List<ULFlashcard> list = null;
			//open a file and read in the data
			string fileName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			fileName = System.IO.Path.Combine(fileName, AltaLor.ApplicationDataDirectory);
			fileName = System.IO.Path.Combine(fileName, userDataFileName);
			
			// if no file create empty collection
			if (!File.Exists(fileName))
			{
				// A missing file gives an empty collection; no file is written until Save is
				// called.
				return new ObservableCollection<ULFlashcard>();
			}

			BinaryFormatter bf = new BinaryFormatter();
			// The binder limits which types can be deserialized. Any other type throws
			// SerializationException out of Load.
			bf.Binder = new FlashcardsBinder();
			FileStream saveFile = new FileStream(fileName, FileMode.Open);
			try
			{
				list = (List<ULFlashcard>)bf.Deserialize(saveFile);
			}
			finally
			{
				saveFile.Close();
			}
			
			//return an OC.
			return new ObservableCollection<ULFlashcard>(list);
		}
		
		//clear the data
		public static void Clear()
		{
			// Only the in-memory cache is dropped; the file on disk stays.
			ocCards = null;
		}

		//only the flashcard types may be read back from the data file
		private sealed class FlashcardsBinder : SerializationBinder
		{
			/// <summary>
			/// Only typeName is compared and assemblyName is ignored, and the list is matched by its
			/// element type's name alone, so a change of assembly name or version does not stop loading.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(ULFlashcard).FullName)
					return typeof(ULFlashcard);
				if (typeName == typeof(ULFlashcard[]).FullName)
					return typeof(ULFlashcard[]);
				if (typeName.StartsWith(typeof(List<>).FullName + "[[" + typeof(ULFlashcard).FullName + ","))
					return typeof(List<ULFlashcard>);
				throw new SerializationException("Unexpected type in flashcards data: " + typeName);
			}
		}
	}
}

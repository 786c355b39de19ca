/*
 * Wraps one native ULDataManager for managed callers. The constructor allocates 72 bytes with
 * Module1.@new and keeps the pointer that Module1.vl returns. Each public method passes that
 * pointer, with its arguments converted, to a Module1 function, and Dispose hands it to Module1.vm
 * and Module1.delete. Managed strings go in as ulstring objects made by
 * DALNETRAStringUtilities.newUlString and deleted after the call. Results come back through
 * ulstring outputs, string pools, 64-entry stack buffers or an array of 56-byte records, and are
 * copied into managed objects before the native memory is released. After Dispose the field is
 * null, and later calls pass null to Module1.
 */
using System;
using System.Runtime.InteropServices;

namespace DALNETRA
{
	public class DALNETRADataManager : IDisposable
	{
		/// <summary>
		/// This is the native object owned by this instance. It is set once in the constructor and
		/// reset to null on release, so a second release finds null and does nothing.
		/// </summary>
		private unsafe ULDataManager* dataManager;

		/// <summary>
		/// Dispose(false) uses this teardown. The null test and the reset to null make a repeated
		/// call do nothing.
		/// </summary>
		private unsafe void freeULDataManager()
		{
			ULDataManager* pulDataManager;
			pulDataManager = dataManager;
			if(pulDataManager != null)
			{				
                Module1.vm(pulDataManager);
				Module1.delete(pulDataManager);
				dataManager = null;
			}
		}

		public unsafe DALNETRADataManager()
		{
			ULDataManager* pulDataManager;

			// If the allocation yields null, dataManager stays null and Module1.vl is not called.
			pulDataManager = (ULDataManager*) Module1.@new(72);
			try
			{
				if(pulDataManager != null)
					dataManager = Module1.vl(pulDataManager);
			}
			catch
			{
				// Frees the raw allocation when Module1.vl throws. At that point the pointer has
				// not been stored in dataManager, so Dispose could never reach it.
				Module1.delete(pulDataManager);
				throw;
			}
		}

		/// <summary>
		/// Runs the same teardown as freeULDataManager: Module1.vm, Module1.delete, then the field
		/// is reset to null.
		/// </summary>
		private unsafe void releaseULDataManager()
		{
			ULDataManager* pulDataManager;
			pulDataManager = dataManager;
			if(pulDataManager != null)
			{				
                Module1.vm(pulDataManager);
				Module1.delete(pulDataManager);
				dataManager = null;
			}
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool init()
		{
			return Module1.vn(dataManager);
		}

		public unsafe void clear()
		{
            Module1.vo(dataManager);
		}

		public unsafe void addAllowedLanguagePair(DALNETRALanguage lang1, DALNETRALanguage lang2)
		{
            Module1.vt(dataManager, (ULLanguage) lang1, (ULLanguage) lang2);
		}

		public unsafe void addAllowedProduct( uint product )
		{
            Module1.vu(dataManager, product);
		}

		public unsafe void clearRendererStrings()
		{
			Module1.ww(dataManager);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isConjugationLanguageAvailable(DALNETRALanguage lang)
		{
            return Module1.wh(dataManager, (ULLanguage) lang);
		}

		/// <summary>
		/// Hands out the raw pointer without passing ownership. DALNETRATranslator stores it
		/// through Module1.zi or Module1.zk. After this object is disposed, the pointer refers to
		/// memory already given to Module1.delete.
		/// </summary>
		public unsafe ULDataManager* getULDataManager()
		{
			return dataManager;
		}

		/// <summary>
		/// Writes the value straight into the int at byte offset 68 of the native object, with no
		/// Module1 call in between.
		/// </summary>
		public unsafe void setPlatform(int platform)
		{
            *((int*) ((byte*) dataManager + 68)) = platform;
		}

		public unsafe void setTrialPeriod(int trial)
		{
            // The int is cast to uint, so a negative value wraps; for example, -1 becomes
            // 4294967295.
            Module1.vx(dataManager, (uint) trial);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isExpired( DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wa(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isRegistered(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wb(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		public unsafe uint daysUsed(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wc(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		public unsafe uint daysLeft(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wd(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		public unsafe void useProduct(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product, int year, int month, int day)
		{
            // year, month and day are cast to uint, so negative values wrap the same way as in
            // setTrialPeriod.
            Module1.we(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product, (uint) year, (uint) month, (uint) day);
		}

		/// <summary>
		/// Loads a dictionary module (*.uld); returns a DALNETRAAddDictionaryError code.
		/// </summary>
		public unsafe int addDictionaryModule(string path)
		{
			// The ulstring exists only for the duration of Module1.vp: it is created just before
			// the call and deleted right after it.
			ulstring* file = DALNETRAStringUtilities.newUlString(path);
			int result = Module1.vp(dataManager, file);
			DALNETRAStringUtilities.deleteUlString(file);
			return result;
		}

		/// <summary>
		/// Loads a stemming and conjugation module (*.ulc); returns a DALNETRAAddDictionaryError code.
		/// </summary>
		public unsafe int addStemmingModule(string path)
		{
			ulstring* file = DALNETRAStringUtilities.newUlString(path);
			int result = Module1.vq(dataManager, file);
			DALNETRAStringUtilities.deleteUlString(file);
			return result;
		}

		/// <summary>
		/// Reads in two passes. The first Module1.vr call, with a null buffer and zero capacity,
		/// returns the record count. The second fills a buffer of count records of 56 bytes each.
		/// Each record is copied into a DALNETRAModuleType and destroyed with ULModuleType.destroy,
		/// then the whole buffer is freed. For 3 records the buffer is 168 bytes and record 2
		/// starts at byte 112. productList chooses between the lists returned by getDictionaryList
		/// and getProductList.
		/// </summary>
		private unsafe DALNETRAModuleType[] getModuleTypes(bool productList)
		{
			uint count = Module1.vr(dataManager, productList, null, 0);
			DALNETRAModuleType[] result = new DALNETRAModuleType[count];
			// Zero records give an empty array without any native allocation.
			if (count == 0)
			{
				return result;
			}
			byte* types = (byte*) Module1.@new((int) (count * 56u));
			Module1.vr(dataManager, productList, (ULModuleType*) types, count);
			for (uint index = 0; index < count; index++)
			{
				ULModuleType* moduleType = (ULModuleType*) (types + index * 56u);
				result[index] = new DALNETRAModuleType(moduleType);
				ULModuleType.destroy(moduleType);
			}
			Module1.delete(types);
			return result;
		}

		/// <summary>
		/// The loaded dictionary modules, one entry each (user additions not included).
		/// </summary>
		public DALNETRAModuleType[] getDictionaryList()
		{
			return getModuleTypes(false);
		}

		/// <summary>
		/// One entry per language pair and product, for registration.
		/// </summary>
		public DALNETRAModuleType[] getProductList()
		{
			return getModuleTypes(true);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isLanguageAvailable(DALNETRALanguage lang, ref bool isExpired)
		{
			bool expired = false;
			// The engine writes through a pointer to a local, because taking the address of a ref
			// parameter would need pinning. The value is then copied back to the caller.
			bool result = Module1.wf(dataManager, (ULLanguage) lang, &expired);
			isExpired = expired;
			return result;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isLanguagePairAvailable(DALNETRALanguage lang1, DALNETRALanguage lang2, ref bool isExpired)
		{
			bool expired = false;
			bool result = Module1.wg(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, &expired);
			isExpired = expired;
			return result;
		}

		/// <summary>
		/// Sets a section label of the XHTML renderer; a null string sets an empty label.
		/// </summary>
		public unsafe void setRendererString(DALNETRARendererString which, string text)
		{
			ulstring* label = DALNETRAStringUtilities.newUlString(text);
			Module1.wx(dataManager, (int) which, label);
			DALNETRAStringUtilities.deleteUlString(label);
		}

		/// <summary>
		/// The licence records (keys and first-use dates) to be saved and given back through
		/// addKeyStorageString.
		/// </summary>
		public unsafe string[] getKeyStorageStrings()
		{
			// The pool is filled by Module1.wi and converted to a managed array before it is
			// disposed, so the conversion must stay ahead of Dispose.
			DALNETRAStringPool pool = new DALNETRAStringPool();
			Module1.wi(dataManager, pool.mStringPool);
			string[] result = DALNETRAStringUtilities.convertStringPool(pool.mStringPool);
			pool.Dispose();
			return result;
		}

		public unsafe void addKeyStorageString(string keyStorageString)
		{
			ulstring* record = DALNETRAStringUtilities.newUlString(keyStorageString);
			Module1.wj(dataManager, record);
			DALNETRAStringUtilities.deleteUlString(record);
		}

		/// <summary>
		/// Submits a registration key dated year/month/day and fills info with the record the engine
		/// returns; true only when the key is accepted.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool submitRegistrationKey(string key, int year, int month, int day, DALNETRARegistrationInfo info)
		{
			// A 96-byte native record is filled from info and passed to the engine. Afterwards it
			// is read back into a fresh DALNETRARegistrationInfo and then destroyed and freed.
			ULRegistrationInfo* native = (ULRegistrationInfo*) MEMORY.operator_new(96u);
			info.convertULRegistration(native);
			ulstring* keyString = DALNETRAStringUtilities.newUlString(key);
			bool result = Module1.wk(dataManager, keyString, (uint) year, (uint) month, (uint) day, native);
			DALNETRAStringUtilities.deleteUlString(keyString);
			DALNETRARegistrationInfo filled = new DALNETRARegistrationInfo(native);
			ULRegistrationInfo.destroy(native);
			MEMORY.operator_delete(native);
			// Copies the engine's values onto the caller's object field by field. A field added to
			// DALNETRARegistrationInfo needs a line here too, or the caller keeps its old value.
			info.mKey = filled.mKey;
			info.mUserName = filled.mUserName;
			info.mLicenseSize = filled.mLicenseSize;
			info.mSerialNumber = filled.mSerialNumber;
			info.mPlatform = filled.mPlatform;
			info.mFirstLanguage = filled.mFirstLanguage;
			info.mSecondLanguage = filled.mSecondLanguage;
			info.mMajorVersionNumber = filled.mMajorVersionNumber;
			info.mProduct = filled.mProduct;
			info.mYear = filled.mYear;
			info.mMonth = filled.mMonth;
			info.mDay = filled.mDay;
			info.mNDaysUsed = filled.mNDaysUsed;
			info.mRegistered = filled.mRegistered;
			return result;
		}

		/// <summary>
		/// Adds a user definition of headword (lang1) to the additions module of lang1-lang2 and
		/// product, written to "&lt;lang1&gt;-&lt;lang2&gt;-additions.uld" in directory.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool addTerm(string headword, string partOfSpeech, uint partOfSpeechRank, string definition, string definitionPartOfSpeech, uint definitionPartOfSpeechRank, DALNETRALanguage lang1, DALNETRALanguage lang2, uint product, string directory)
		{
			// Each of the five strings converted here is deleted after Module1.wl, so a new string
			// argument needs both a newUlString and a deleteUlString.
			ulstring* headwordString = DALNETRAStringUtilities.newUlString(headword);
			ulstring* posString = DALNETRAStringUtilities.newUlString(partOfSpeech);
			ulstring* definitionString = DALNETRAStringUtilities.newUlString(definition);
			ulstring* definitionPosString = DALNETRAStringUtilities.newUlString(definitionPartOfSpeech);
			ulstring* directoryString = DALNETRAStringUtilities.newUlString(directory);
			bool result = Module1.wl(dataManager, headwordString, posString, partOfSpeechRank, definitionString, definitionPosString, definitionPartOfSpeechRank, (ULLanguage) lang1, (ULLanguage) lang2, product, directoryString);
			DALNETRAStringUtilities.deleteUlString(headwordString);
			DALNETRAStringUtilities.deleteUlString(posString);
			DALNETRAStringUtilities.deleteUlString(definitionString);
			DALNETRAStringUtilities.deleteUlString(definitionPosString);
			DALNETRAStringUtilities.deleteUlString(directoryString);
			return result;
		}

		/// <summary>
		/// The parts of speech of lang1 (name, rank) that user additions to lang1-lang2 can use.
		/// </summary>
		public unsafe DALNETRAPair<string, uint>[] getAdditionsPartsOfSpeech(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
			DALNETRAStringPool names = new DALNETRAStringPool(lang1, 0);
			// Capacity 64 is passed to Module1.wm, and the returned count is clamped to it. A
			// reported count of 70 therefore yields 64 pairs.
			uint* ranks = stackalloc uint[64];
			uint count = Math.Min(64u, Module1.wm(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, product, names.mStringPool, ranks, 64));
			string[] nameStrings = DALNETRAStringUtilities.convertStringPool(names.mStringPool);
			names.Dispose();
			DALNETRAPair<string, uint>[] result = new DALNETRAPair<string, uint>[count];
			for (uint index = 0; index < count; index++)
			{
				// Names and ranks are paired by index, so the pool's order must match the ranks
				// buffer.
				result[index] = new DALNETRAPair<string, uint>(nameStrings[index], ranks[index]);
			}
			return result;
		}

		/// <summary>
		/// The first definition of the exact headword text in lang1-lang2, or an empty string (also
		/// when that dictionary's trial has expired).
		/// </summary>
		public unsafe string autoCompleteFlashcard(string text, DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
			ulstring* textString = DALNETRAStringUtilities.newUlString(text);
			// An ulstring created from null receives the engine's output, and takeUlString turns
			// it into the managed result. Unlike textString, it is not passed to deleteUlString
			// here.
			ulstring* result = DALNETRAStringUtilities.newUlString(null);
			Module1.wn(dataManager, textString, (ULLanguage) lang1, (ULLanguage) lang2, product, result);
			DALNETRAStringUtilities.deleteUlString(textString);
			return DALNETRAStringUtilities.takeUlString(result);
		}

		/// <summary>
		/// Infinitives matching text: equal to it, then (unless infinitivesOnly) having it as a form,
		/// then (with prefixes) starting with it; at most maxMatches, an empty string between groups
		/// when separateGroups.
		/// </summary>
		public unsafe string[] getMatchingVerbs(DALNETRALanguage lang, string text, bool infinitivesOnly, int maxMatches, bool prefixes, bool separateGroups)
		{
			DALNETRAStringPool pool = new DALNETRAStringPool(lang, 0);
			ulstring* textString = DALNETRAStringUtilities.newUlString(text);
			Module1.wo(dataManager, (ULLanguage) lang, textString, infinitivesOnly, maxMatches, prefixes, separateGroups, pool.mStringPool);
			DALNETRAStringUtilities.deleteUlString(textString);
			string[] result = DALNETRAStringUtilities.convertStringPool(pool.mStringPool);
			pool.Dispose();
			return result;
		}

		/// <summary>
		/// Finds the verb with this infinitive; verb is null when there is none.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool getVerb(DALNETRALanguage lang, string infinitive, out DALNETRAVerb verb)
		{
			// Module1.xd builds a 36-byte native ULVerb as the output slot. When a verb is found,
			// the DALNETRAVerb constructor builds its own ULVerb from it. That lets this temporary
			// be torn down with Module1.xe and Module1.delete in every case.
			ULVerb* native = Module1.xd((ULVerb*) Module1.@new(36));
			ulstring* infinitiveString = DALNETRAStringUtilities.newUlString(infinitive);
			bool found = Module1.wp(dataManager, (ULLanguage) lang, infinitiveString, native);
			DALNETRAStringUtilities.deleteUlString(infinitiveString);
			verb = found ? new DALNETRAVerb(native) : null;
			Module1.xe(native);
			Module1.delete(native);
			return found;
		}

		/// <summary>
		/// Copies at most 64 values, which is the size of the stack buffers in getTenses and
		/// getPersons. A count of 70 gives 64 entries, and a count of 0 gives an empty array.
		/// </summary>
		private static unsafe int[] toArray(int* values, uint count)
		{
			int[] result = new int[Math.Min(count, 64u)];
			for (int index = 0; index < result.Length; index++)
			{
				result[index] = values[index];
			}
			return result;
		}

		/// <summary>
		/// The verb's tense codes (without compound tenses when simpleTensesOnly).
		/// </summary>
		public unsafe int[] getTenses(DALNETRALanguage lang, DALNETRAVerb verb, bool simpleTensesOnly)
		{
			ULVerb* native = Module1.xd((ULVerb*) Module1.@new(36));
			// The temporary receives the verb's data through getULVerb, so the engine is given the
			// temporary and not the wrapper's own ULVerb.
			verb.getULVerb(native);
			int* tenses = stackalloc int[64];
			uint count = Module1.wq(dataManager, (ULLanguage) lang, native, simpleTensesOnly, tenses, 64);
			Module1.xe(native);
			Module1.delete(native);
			return toArray(tenses, count);
		}

		/// <summary>
		/// The person codes of a tense of the verb; 0 alone for a tense with a single form.
		/// </summary>
		public unsafe int[] getPersons(DALNETRALanguage lang, DALNETRAVerb verb, int tense)
		{
			ULVerb* native = Module1.xd((ULVerb*) Module1.@new(36));
			verb.getULVerb(native);
			int* persons = stackalloc int[64];
			uint count = Module1.wr(dataManager, (ULLanguage) lang, native, tense, persons, 64);
			Module1.xe(native);
			Module1.delete(native);
			return toArray(persons, count);
		}

		/// <summary>
		/// "person&lt;delimiter&gt;form" for the tense and person, with an empty person for person 0.
		/// </summary>
		public unsafe string getConjugationDisplayText(DALNETRALanguage lang, DALNETRAVerb verb, char delimiter, int tense, int person)
		{
			ULVerb* native = Module1.xd((ULVerb*) Module1.@new(36));
			verb.getULVerb(native);
			ulstring* result = DALNETRAStringUtilities.newUlString(null);
			Module1.ws(dataManager, (ULLanguage) lang, native, delimiter, tense, person, result);
			Module1.xe(native);
			Module1.delete(native);
			return DALNETRAStringUtilities.takeUlString(result);
		}

		public unsafe string getTenseName(DALNETRALanguage lang, int tense)
		{
			ulstring* result = DALNETRAStringUtilities.newUlString(null);
			Module1.wt(dataManager, (ULLanguage) lang, tense, result);
			return DALNETRAStringUtilities.takeUlString(result);
		}

		/// <summary>
		/// Both branches perform the same teardown: Module1.vm, Module1.delete, then the field is
		/// reset to null. Calling Dispose again therefore does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
					ULDataManager* ptr = dataManager;
					if (ptr != null)
					{
                        Module1.vm(ptr);
						Module1.delete(ptr);
						dataManager = null;
					}
				return;
			}
			freeULDataManager();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

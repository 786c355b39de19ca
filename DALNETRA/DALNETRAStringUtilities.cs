using System.Security;
using DALNETRA;

namespace DALNETRA
{
	internal class DALNETRAStringUtilities
	{
		/// <summary>
		/// Rebuilds the native string from the managed one char by char; an empty input leaves the
		/// resized native string.
		/// </summary>
		public unsafe static void convertString(string aString, ulstring* resultString)
		{
			int length = aString.Length;
			ulstring.op_assign(resultString);
			ulstring.resize(resultString, 1);
			ulstring.reserve(resultString, 1);
			int index = 0;
			if (0 < length)
			{
				do
				{
					ulstring.push_back(resultString, aString[index]);
					index++;
				}
				while (index < length);
			}
		}

		/// <summary>
		/// Null-terminates the native buffer before copying it, so the managed string stops at the
		/// first null.
		/// </summary>
		public unsafe static string convertUlString(ulstring* aUlString)
		{
			ulstring.resize(aUlString, 1);
			ulstring.reserve(aUlString, 1);
			ulstring.termNull(aUlString);
			return new string((char*)ulstring.c_str(aUlString));
		}

		/// <summary>
		/// A new native string holding aString (empty for null); free it with deleteUlString.
		/// </summary>
		public unsafe static ulstring* newUlString(string aString)
		{
			ulstring* result = (ulstring*)Module1.@new(24);
			convertString(aString ?? "", result);
			return result;
		}

		public unsafe static void deleteUlString(ulstring* aUlString)
		{
			ulstring.destroy(aUlString);
			Module1.delete(aUlString);
		}

		/// <summary>
		/// Converts a native string made by newUlString and frees it.
		/// </summary>
		public unsafe static string takeUlString(ulstring* aUlString)
		{
			string result = convertUlString(aUlString);
			deleteUlString(aUlString);
			return result;
		}

		/// <summary>
		/// Copies every string of a native string pool, in order.
		/// </summary>
		public unsafe static string[] convertStringPool(ULStringPool* pool)
		{
			string[] result = new string[ULStringPool.getPoolSize(pool)];
			for (uint index = 0; index < result.Length; index++)
			{
				ulstring* item = newUlString(null);
				ULStringPool.getString(pool, index, item);
				result[index] = takeUlString(item);
			}
			return result;
		}
	}
}

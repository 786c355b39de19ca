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
	}
}

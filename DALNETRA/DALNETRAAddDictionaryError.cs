/*
 * Defines the integer result codes for adding a dictionary, numbered 0 to 7. Code 0 means no error
 * and code 7 is a generic error.
 */
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualC;

namespace DALNETRA
{
	public class DALNETRAAddDictionaryError
	{
		public static int kULAddDictionaryNoError;

		public static int kULAddDictionaryWrongProduct;

		public static int kULAddDictionaryWrongLanguages;

		public static int kULAddDictionaryULD40;

		public static int kULAddDictionaryULD50;

		public static int kULAddDictionaryNotULD;

		public static int kULAddDictionaryPastDropDeadDate;

		public static int kULGenericError;

		public DALNETRAAddDictionaryError()
		{
		}

		/// <summary>
		/// The codes are static fields, not constants, so they get their values here before any
		/// member of the class is first used. Results are compared against these assigned numbers.
		/// </summary>
		static DALNETRAAddDictionaryError()
		{
			DALNETRAAddDictionaryError.kULGenericError = 7;
			DALNETRAAddDictionaryError.kULAddDictionaryPastDropDeadDate = 6;
			DALNETRAAddDictionaryError.kULAddDictionaryNotULD = 5;
			DALNETRAAddDictionaryError.kULAddDictionaryULD50 = 4;
			DALNETRAAddDictionaryError.kULAddDictionaryULD40 = 3;
			DALNETRAAddDictionaryError.kULAddDictionaryWrongLanguages = 2;
			DALNETRAAddDictionaryError.kULAddDictionaryWrongProduct = 1;
			DALNETRAAddDictionaryError.kULAddDictionaryNoError = 0;
		}
	}
}

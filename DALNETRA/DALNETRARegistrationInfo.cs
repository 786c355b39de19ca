/*
 * Carries registration details between managed code and a native registration record laid out by
 * byte offset. The key and user name sit at offsets 0 and 24 as native strings. Eleven 32-bit
 * numbers follow from 48 to 88 in steps of 4, and a one-byte registered flag sits at 92. The
 * pointer constructor reads that layout and convertULRegistration writes it back. clear resets
 * everything to empty strings, zeros, neutral languages and the default product.
 */
using System;
using nint = System.IntPtr;
using System.Security;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRARegistrationInfo
	{
		public string mKey;

		public string mUserName;

		public uint mLicenseSize;

		public uint mSerialNumber;

		public uint mPlatform;

		public DALNETRALanguage mFirstLanguage;

		public DALNETRALanguage mSecondLanguage;

		public uint mMajorVersionNumber;

		public uint mProduct;

		public uint mYear;

		public uint mMonth;

		public uint mDay;

		public uint mNDaysUsed;

		public bool mRegistered;

		/// <summary>
		/// Reads the full record, the same offsets convertULRegistration writes.
		/// </summary>
		public unsafe DALNETRARegistrationInfo(ULRegistrationInfo* info)
		{
			this.mKey = DALNETRAStringUtilities.convertUlString((ulstring*)info);
			this.mUserName = DALNETRAStringUtilities.convertUlString((ulstring*)((nint)info + 24));
			// Each uint field is read as a signed int and cast, so a native value of -1 becomes
			// 4294967295. The cast back on writing restores the same bits.
			this.mLicenseSize = (uint)(*(int*)((nint)info + 48));
			this.mSerialNumber = (uint)(*(int*)((nint)info + 52));
			this.mPlatform = (uint)(*(int*)((nint)info + 56));
			this.mFirstLanguage = (DALNETRALanguage)(*(int*)((nint)info + 60));
			this.mSecondLanguage = (DALNETRALanguage)(*(int*)((nint)info + 64));
			this.mMajorVersionNumber = (uint)(*(int*)((nint)info + 68));
			this.mProduct = (uint)(*(int*)((nint)info + 72));
			this.mYear = (uint)(*(int*)((nint)info + 76));
			this.mMonth = (uint)(*(int*)((nint)info + 80));
			this.mDay = (uint)(*(int*)((nint)info + 84));
			this.mNDaysUsed = (uint)(*(int*)((nint)info + 88));
			this.mRegistered = *(bool*)((nint)info + 92);
		}

		public DALNETRARegistrationInfo()
		{
			this.clear();
		}

		public void clear()
		{
			this.mKey = "";
			this.mUserName = "";
			this.mLicenseSize = 0u;
			this.mSerialNumber = 0u;
			this.mPlatform = 0u;
			this.mFirstLanguage = DALNETRALanguage.kULNeutralLanguage;
			this.mSecondLanguage = DALNETRALanguage.kULNeutralLanguage;
			this.mMajorVersionNumber = 0u;
			this.mProduct = DALNETRAProduct.kULDefaultProduct;
			this.mYear = 0u;
			this.mMonth = 0u;
			this.mDay = 0u;
			this.mNDaysUsed = 0u;
			this.mRegistered = false;
		}

		public unsafe void convertULRegistration(ULRegistrationInfo* info)
		{
			// The native strings at offsets 0 and 24 must already exist, because convertString
			// assigns into them in place. mKey and mUserName must be non-null because their Length
			// is read.
			DALNETRAStringUtilities.convertString(this.mKey, (ulstring*)info);
			DALNETRAStringUtilities.convertString(this.mUserName, (ulstring*)((nint)info + 24));
			*(int*)((nint)info + 48) = (int)this.mLicenseSize;
			*(int*)((nint)info + 52) = (int)this.mSerialNumber;
			*(int*)((nint)info + 56) = (int)this.mPlatform;
			*(int*)((nint)info + 60) = (int)this.mFirstLanguage;
			*(int*)((nint)info + 64) = (int)this.mSecondLanguage;
			*(int*)((nint)info + 68) = (int)this.mMajorVersionNumber;
			*(int*)((nint)info + 72) = (int)this.mProduct;
			*(int*)((nint)info + 76) = (int)this.mYear;
			*(int*)((nint)info + 80) = (int)this.mMonth;
			*(int*)((nint)info + 84) = (int)this.mDay;
			*(int*)((nint)info + 88) = (int)this.mNDaysUsed;
			*(bool*)((nint)info + 92) = this.mRegistered;
		}
	}
}

using System;
using nint = System.IntPtr;
using System.Security;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRAStem
	{
		public int mType;

		public string mOriginalString;

		public string mStemmedString;

		public string mPartOfSpeech;

		public uint mPartOfSpeechRank;

		public int mTense;

		public int mPerson;

		public int mFormType;

		public int mGender;

		/// <summary>
		/// Copies fields from fixed byte offsets in the native stem, so these offsets must match
		/// its layout.
		/// </summary>
		public unsafe DALNETRAStem(ULStem* stem)
		{
			this.mType = *(int*)stem;
			this.mOriginalString = DALNETRAStringUtilities.convertUlString((ulstring*)((nint)stem + 4));
			this.mStemmedString = DALNETRAStringUtilities.convertUlString((ulstring*)((nint)stem + 28));
			this.mPartOfSpeech = DALNETRAStringUtilities.convertUlString((ulstring*)((nint)stem + 52));
			this.mPartOfSpeechRank = *(uint*)((nint)stem + 76);
			this.mTense = *(int*)((nint)stem + 80);
			this.mPerson = *(int*)((nint)stem + 84);
			this.mFormType = *(int*)((nint)stem + 88);
			this.mGender = *(int*)((nint)stem + 92);
		}
	}
}

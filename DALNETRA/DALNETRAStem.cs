/*
 * Turns a native stem record, reached through a raw pointer, into a managed object whose public
 * fields hold copies of its type code, its three strings and its grammatical numbers.
 */
using System;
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
			// The strings start 24 bytes apart (4, 28, 52), so each native ulstring takes 24
			// bytes; the four-byte numbers then follow from 76 to 92.
			this.mOriginalString = DALNETRAStringUtilities.convertUlString((ulstring*)((byte*)stem + 4));
			this.mStemmedString = DALNETRAStringUtilities.convertUlString((ulstring*)((byte*)stem + 28));
			this.mPartOfSpeech = DALNETRAStringUtilities.convertUlString((ulstring*)((byte*)stem + 52));
			this.mPartOfSpeechRank = *(uint*)((byte*)stem + 76);
			this.mTense = *(int*)((byte*)stem + 80);
			this.mPerson = *(int*)((byte*)stem + 84);
			this.mFormType = *(int*)((byte*)stem + 88);
			this.mGender = *(int*)((byte*)stem + 92);
		}
	}
}

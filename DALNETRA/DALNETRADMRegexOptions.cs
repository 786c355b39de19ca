/*
 * Holds five search flags for a regular-expression lookup and copies them into a native options
 * record, one byte per flag at offsets 0 to 4 in field order. The constructor and clear set the
 * same defaults: whole words only and ignore accents on, the rest off.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRADMRegexOptions
	{
		public bool mUsePOSIX;

		public bool mCaseSensitive;

		public bool mWholeWordsOnly;

		public bool mIgnoreAccents;

		public bool mSearchInDefinitions;

		public DALNETRADMRegexOptions()
		{
			this.mUsePOSIX = false;
			this.mCaseSensitive = false;
			this.mWholeWordsOnly = true;
			this.mIgnoreAccents = true;
			this.mSearchInDefinitions = false;
		}

		public void clear()
		{
			this.mUsePOSIX = false;
			this.mCaseSensitive = false;
			this.mWholeWordsOnly = true;
			this.mIgnoreAccents = true;
			this.mSearchInDefinitions = false;
		}

		/// <summary>
		/// The caller supplies a record of at least five bytes. Byte 0 receives mUsePOSIX and byte
		/// 4 receives mSearchInDefinitions.
		/// </summary>
		public unsafe void convertULDMRegexOptions(ULDMRegexOptions* options)
		{
			*(bool*)options = this.mUsePOSIX;
			*(bool*)((byte*)options + 1) = this.mCaseSensitive;
			*(bool*)((byte*)options + 2) = this.mWholeWordsOnly;
			*(bool*)((byte*)options + 3) = this.mIgnoreAccents;
			*(bool*)((byte*)options + 4) = this.mSearchInDefinitions;
		}

		[SpecialName]
		public void op_Assign(DALNETRADMRegexOptions options)
		{
			this.mUsePOSIX = options.mUsePOSIX;
			this.mCaseSensitive = options.mCaseSensitive;
			this.mWholeWordsOnly = options.mWholeWordsOnly;
			this.mIgnoreAccents = options.mIgnoreAccents;
			this.mSearchInDefinitions = options.mSearchInDefinitions;
		}

		public DALNETRADMRegexOptions clone()
		{
			DALNETRADMRegexOptions copy = new DALNETRADMRegexOptions();
			copy.op_Assign(this);
			return copy;
		}
	}
}

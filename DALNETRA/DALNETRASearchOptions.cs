/*
 * Holds the settings for a dictionary search in public fields. clear restores the defaults, and
 * op_Assign and clone make copies that share no regex options object with the source.
 * convertULSearchOptions writes every value into a native ULSearchOptions at fixed byte offsets
 * for DALNETRATranslator.search.
 */
using System;

namespace DALNETRA
{
	public class DALNETRASearchOptions
	{
		public DALNETRASearchType mSearchType;
		public DALNETRAOutputType mOutputType;
		public int mPage;
		public int mTermsPerPage;
		public int mCharsPerPage;
		public int mEntriesPerPage;
		public int mHomonymNumber;
		public int mRadius;
		public int mOutputEncoding;
		public bool mShowPrevious;
		public bool mShowObscenities;
		public System.String mDataDirectory;
		public System.String mMoreResultsString;
		public System.String mNoMoreResultsString;
		public System.String mExpressionString;
		public System.String mNoExactMatchString;
		public System.String mURL;
		public System.String mSource;
        public DALNETRADMRegexOptions mRegexOptions;

		public DALNETRASearchOptions()
		{
			// Must come before clear, which sets fields of mRegexOptions and would throw on null.
			mRegexOptions = new DALNETRADMRegexOptions();
			clear();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void op_Assign(DALNETRASearchOptions options)
		{
			mSearchType = options.mSearchType;
			mOutputType = options.mOutputType;
			mPage = options.mPage;
			mTermsPerPage = options.mTermsPerPage;
			mCharsPerPage = options.mCharsPerPage;
			mEntriesPerPage = options.mEntriesPerPage;
			mHomonymNumber = options.mHomonymNumber;
			mRadius = options.mRadius;
			mOutputEncoding = options.mOutputEncoding;
			mShowPrevious = options.mShowPrevious;
			mShowObscenities = options.mShowObscenities;
			// String.Copy throws ArgumentNullException on null, so every string field of options
			// must be non-null. clear gives each of them a non-null value.
			mDataDirectory = String.Copy(options.mDataDirectory);
			mMoreResultsString = String.Copy(options.mMoreResultsString);
			mNoMoreResultsString = String.Copy(options.mNoMoreResultsString);
			mExpressionString = String.Copy(options.mExpressionString);
			mNoExactMatchString = String.Copy(options.mNoExactMatchString);
			mURL = String.Copy(options.mURL);
			mSource = String.Copy(options.mSource);
            // A new regex options object keeps the copy from sharing mutable flags with options.
            DALNETRADMRegexOptions regOptions = new DALNETRADMRegexOptions();
            regOptions.op_Assign(options.mRegexOptions);
            mRegexOptions = regOptions;
        }

		public void clear()
		{
			mSearchType = DALNETRASearchType.kULStemmedSearch;
			mOutputType = DALNETRAOutputType.kULPrettyOutput;
			mPage = 0;
			mTermsPerPage = 10;
			mCharsPerPage = 0;
			mEntriesPerPage = 0;
			mHomonymNumber = 0;
			mRadius = 0;
			mOutputEncoding = 0;
			mShowPrevious = false;
			mShowObscenities = true;
			mDataDirectory = "dictionaries";
			mMoreResultsString = "More results...";
			mNoMoreResultsString = "No more results.";
			mExpressionString = "Expressions:";
			mNoExactMatchString = "No exact match; close matches:";
			// mURL and mSource default to empty strings rather than null, which keeps op_Assign's
			// String.Copy calls from throwing.
			mURL = "";
			mSource = "";

            mRegexOptions.mUsePOSIX = false;
            mRegexOptions.mCaseSensitive = false;
            mRegexOptions.mWholeWordsOnly = true;
            mRegexOptions.mIgnoreAccents = true;
            mRegexOptions.mSearchInDefinitions = false;
        }

		public DALNETRASearchOptions clone()
		{
			DALNETRASearchOptions returnOptions;

			returnOptions =  new DALNETRASearchOptions();
			returnOptions.op_Assign(this);
			return returnOptions;
		}

		/// <summary>
		/// The layout is fixed: nine ints at bytes 0 to 32 in steps of 4, and one-byte bools at 36
		/// and 37. Seven ulstrings follow every 24 bytes from 40 to 184, and the five regex flags
		/// are single bytes at 236 to 240. A new field needs a matching offset in the native
		/// struct.
		/// </summary>
		public unsafe void convertULSearchOptions(ULSearchOptions* options)
		{
			*(int*) ((byte*) options) = (int) mSearchType;
			*(int*) ((byte*) options + 4) = (int) mOutputType;
			*(int*) ((byte*) options + 8) = mPage;
			*(int*) ((byte*) options + 12) = mTermsPerPage;
			*(int*) ((byte*) options + 16) = mCharsPerPage;
			*(int*) ((byte*) options + 20) = mEntriesPerPage;
			*(int*) ((byte*) options + 24) = mHomonymNumber;
			*(int*) ((byte*) options + 28) = mRadius;
			*(int*) ((byte*) options + 32) = mOutputEncoding;
			*(bool*) ((byte*) options + 36) = mShowPrevious;
			*(bool*) ((byte*) options + 37) = mShowObscenities;
			// convertString writes into the ulstring slots inside the caller's buffer.
			// DALNETRATranslator.search later releases them through ULSearchOptions.destroy.
			DALNETRAStringUtilities.convertString(mDataDirectory, (ulstring*) ((byte*) options + 40));
			DALNETRAStringUtilities.convertString(mMoreResultsString, (ulstring*) ((byte*) options + 64));
			DALNETRAStringUtilities.convertString(mNoMoreResultsString, (ulstring*) ((byte*) options + 88));
			DALNETRAStringUtilities.convertString(mExpressionString, (ulstring*) ((byte*) options + 112));
			DALNETRAStringUtilities.convertString(mNoExactMatchString, (ulstring*) ((byte*) options + 136));
			DALNETRAStringUtilities.convertString(mURL, (ulstring*) ((byte*) options + 160));
			DALNETRAStringUtilities.convertString(mSource, (ulstring*) ((byte*) options + 184));
            DALNETRADMRegexOptions regOptions = mRegexOptions;
            *(bool*) ((byte*) options + 236) = regOptions.mUsePOSIX;
            *(bool*) ((byte*) options + 236 + 1) = regOptions.mCaseSensitive;
            *(bool*) ((byte*) options + 236 + 2) = regOptions.mWholeWordsOnly;
            *(bool*) ((byte*) options + 236 + 3) = regOptions.mIgnoreAccents;
            *(bool*) ((byte*) options + 236 + 4) = regOptions.mSearchInDefinitions;
		}
	}
}

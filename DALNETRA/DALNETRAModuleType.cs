/*
 * Copies one native module record into managed fields, so the data outlives the native buffer that
 * getModuleTypes destroys right after this constructor returns. Each field is read at a fixed byte
 * offset from the record start, and the records are 56 bytes apart.
 */
using System;

namespace DALNETRA
{
	public class DALNETRAModuleType
	{
        public DALNETRALanguage mFirstLanguage;
        public DALNETRALanguage mSecondLanguage;
        public uint mProduct;
        public bool mRegistered;
        public uint mDaysUsed;
        public uint mVersion;
        public uint mSize;
        public System.String mModuleID;

		public unsafe DALNETRAModuleType(ULModuleType* moduleType)
		{
            mFirstLanguage = (DALNETRALanguage) (*(int*) (moduleType));
            mSecondLanguage = (DALNETRALanguage) (*(int*) ((byte*) moduleType + 4));
            mProduct = (uint) *(int*) ((byte*) moduleType + 8);
            // Only the single byte at offset 12 is read, and any nonzero value counts as
            // registered.
            mRegistered = *((byte*) moduleType + 12) != 0;
            mDaysUsed = (uint) *(int*) ((byte*) moduleType + 16);
			mVersion = (uint) *(int*) ((byte*) moduleType + 20);
			mSize = (uint) *(int*) ((byte*) moduleType + 24);
			// The module ID is an ulstring embedded at offset 28 inside the record; it is
			// converted to a managed string.
			mModuleID = DALNETRAStringUtilities.convertUlString((ulstring*) ((byte*) moduleType + 28));
		}
	}
}

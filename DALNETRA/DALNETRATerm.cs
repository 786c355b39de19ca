/*
 * Holds one dictionary entry in managed form: headword, text, part of speech and rank, source and
 * translation languages, its own features and an array of definitions. The iterator's current
 * fills one of these. The copy constructor, op_Assign and clone make a deep copy, building new
 * definitions through their copy constructor and new feature pairs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRATerm : IDisposable
	{
		public DALNETRALanguage mLanguage;

		public DALNETRALanguage mTranslationLanguage;

		public string mHeadword;

		public string mText;

		public string mPartOfSpeech;

		public uint mPartOfSpeechRank;

		public DALNETRAPair<string, uint>[] mFeatures;

		public DALNETRADefinition[] mDefinitions;

		public DALNETRATerm(DALNETRATerm term)
		{
			this.op_Assign(term);
		}

		public DALNETRATerm()
		{
			// clear leaves headword, text, features and definitions null and sets rank 1. Such a
			// term cannot be copied until it is filled, because op_Assign reads both array lengths
			// and string.Copy throws on null.
			this.clear();
		}

		[SpecialName]
		public void op_Assign(DALNETRATerm term)
		{
			this.mLanguage = term.mLanguage;
			this.mTranslationLanguage = term.mTranslationLanguage;
			this.mHeadword = string.Copy(term.mHeadword);
			this.mText = string.Copy(term.mText);
			this.mPartOfSpeech = string.Copy(term.mPartOfSpeech);
			this.mPartOfSpeechRank = term.mPartOfSpeechRank;
			uint definitionCount = (uint)term.mDefinitions.Length;
			this.mDefinitions = new DALNETRADefinition[definitionCount];
			uint definitionIndex = 0u;
			if (0u < definitionCount)
			{
				do
				{
					this.mDefinitions[definitionIndex] = new DALNETRADefinition(term.mDefinitions[definitionIndex]);
					definitionIndex += 1u;
				}
				while (definitionIndex < definitionCount);
			}
			uint featureCount = (uint)term.mFeatures.Length;
			this.mFeatures = new DALNETRAPair<string, uint>[featureCount];
			uint featureIndex = 0u;
			if (0u < featureCount)
			{
				do
				{
					DALNETRAPair<string, uint> feature = term.mFeatures[featureIndex];
					this.mFeatures[featureIndex] = new DALNETRAPair<string, uint>(string.Copy(feature.mFirst), feature.mSecond);
					featureIndex += 1u;
				}
				while (featureIndex < featureCount);
			}
		}

		public DALNETRATerm clone()
		{
			return new DALNETRATerm(this);
		}

		public void clear()
		{
			this.mLanguage = DALNETRALanguage.kULNeutralLanguage;
			this.mTranslationLanguage = DALNETRALanguage.kULNeutralLanguage;
			this.mHeadword = null;
			this.mText = null;
			this.mPartOfSpeech = null;
			this.mPartOfSpeechRank = 1u;
			this.mFeatures = null;
			this.mDefinitions = null;
		}

		/// <summary>
		/// Scans the term's own features in order and returns a copy of the first with the matching
		/// type. With none, value is null and false is returned. Definition features are not
		/// searched.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool getFeature(uint type, out string value)
		{
			DALNETRAPair<string, uint>[] features = this.mFeatures;
			uint count = (uint)features.Length;
			uint index = 0u;
			if (0u < count)
			{
				do
				{
					if (features[index].mSecond == type)
					{
						value = string.Copy(features[index].mFirst);
						return true;
					}
					index += 1u;
				}
				while (index < count);
			}
			value = null;
			return false;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

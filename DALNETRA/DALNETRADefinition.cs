/*
 * Holds one dictionary definition in managed form: text, part of speech, its rank, a priority and
 * a list of text-and-type features. The copy constructor, op_Assign and clone all make a deep copy
 * with new strings and new pairs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRADefinition : IDisposable
	{
		public string mText;

		public string mPartOfSpeech;

		public uint mPartOfSpeechRank;

		public uint mPriority;

		public DALNETRAPair<string, uint>[] mFeatures;

		public DALNETRADefinition(DALNETRADefinition def)
		{
			this.op_Assign(def);
		}

		/// <summary>
		/// Defaults are priority 1 and rank 0, with strings and features null until filled in, for
		/// example by the iterator's current.
		/// </summary>
		public DALNETRADefinition()
		{
			this.mText = null;
			this.mPartOfSpeech = null;
			this.mFeatures = null;
			this.mPriority = 1u;
			this.mPartOfSpeechRank = 0u;
		}

		/// <summary>
		/// Requires def's strings and feature array to be non-null, since string.Copy throws on
		/// null and the array length is read directly. Copying a freshly constructed definition
		/// therefore fails.
		/// </summary>
		[SpecialName]
		public void op_Assign(DALNETRADefinition def)
		{
			this.mText = string.Copy(def.mText);
			this.mPartOfSpeech = string.Copy(def.mPartOfSpeech);
			this.mPartOfSpeechRank = def.mPartOfSpeechRank;
			this.mPriority = def.mPriority;
			uint count = (uint)def.mFeatures.Length;
			this.mFeatures = new DALNETRAPair<string, uint>[count];
			uint index = 0u;
			if (0u < count)
			{
				do
				{
					DALNETRAPair<string, uint> feature = def.mFeatures[index];
					this.mFeatures[index] = new DALNETRAPair<string, uint>(string.Copy(feature.mFirst), feature.mSecond);
					index += 1u;
				}
				while (index < count);
			}
		}

		public DALNETRADefinition clone()
		{
			return new DALNETRADefinition(this);
		}

		public void clear()
		{
			this.mText = null;
			this.mPartOfSpeech = null;
			this.mFeatures = null;
			this.mPriority = 1u;
			this.mPartOfSpeechRank = 0u;
		}

		/// <summary>
		/// Scans in order and returns a copy of the first feature whose type matches. With no
		/// match, value is null and the result is false. mFeatures must be set.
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

/*
 * Wraps a native dictionary iterator in a disposable managed object that owns a 192-byte native
 * allocation. Each constructor allocates the block and builds the iterator in it: empty, from a
 * raw native iterator, or from another wrapper's iterator. Navigation and query methods forward
 * straight to the native iterator. current copies the term under the cursor, with its definitions
 * and features, into managed objects through one reused native string. Dispose or the finalizer
 * destroys the native iterator, frees the block and nulls the pointer, so the wrapper must not be
 * used afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRADMIterator : IDisposable
	{
		/// <summary>
		/// This is the owned native iterator. It is null after disposal or when allocation returned
		/// null, and every forwarding method passes it on unchecked.
		/// </summary>
		public unsafe ULDMIterator* mULDMIterator;

		/// <summary>
		/// The iterator is destroyed before the block is freed because it was built in place.
		/// Resetting the pointer makes a second call do nothing.
		/// </summary>
		private unsafe void releaseIterator()
		{
			ULDMIterator* iterator = this.mULDMIterator;
			if (iterator != null)
			{
				ULDMIterator.destroy(iterator);
				MEMORY.operator_delete(iterator);
				this.mULDMIterator = default(ULDMIterator*);
			}
		}

		/// <summary>
		/// Builds a new native iterator in freshly allocated memory from the given wrapper's
		/// iterator, so each wrapper owns and frees its own block. clone relies on this
		/// constructor.
		/// </summary>
		public unsafe DALNETRADMIterator(DALNETRADMIterator it)
		{
			ULDMIterator* memory = (ULDMIterator*)MEMORY.operator_new(192u);
			bool constructed = false;
			ULDMIterator* iterator;
			// If construction throws, constructed stays false and the finally block frees the raw
			// block so it does not leak; the exception still propagates.
			try
			{
				if (memory != null)
				{
					iterator = ULDMIterator.construct(memory, it.mULDMIterator);
					constructed = true;
				}
				else
				{
					// A null allocation leaves the wrapper holding a null iterator instead of
					// throwing.
					iterator = default(ULDMIterator*);
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					MEMORY.operator_delete(memory);
				}
			}
			this.mULDMIterator = iterator;
		}

		public unsafe DALNETRADMIterator(ULDMIterator* it)
		{
			ULDMIterator* memory = (ULDMIterator*)MEMORY.operator_new(192u);
			bool constructed = false;
			ULDMIterator* iterator;
			try
			{
				if (memory != null)
				{
					iterator = ULDMIterator.construct(memory, it);
					constructed = true;
				}
				else
				{
					iterator = default(ULDMIterator*);
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					MEMORY.operator_delete(memory);
				}
			}
			this.mULDMIterator = iterator;
		}

		public unsafe DALNETRADMIterator()
		{
			ULDMIterator* memory = (ULDMIterator*)MEMORY.operator_new(192u);
			bool constructed = false;
			ULDMIterator* iterator;
			try
			{
				if (memory != null)
				{
					iterator = ULDMIterator.construct(memory);
					constructed = true;
				}
				else
				{
					iterator = default(ULDMIterator*);
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					MEMORY.operator_delete(memory);
				}
			}
			this.mULDMIterator = iterator;
		}

		public unsafe void clear()
		{
			ULDMIterator.clear(this.mULDMIterator);
		}

		public DALNETRADMIterator clone()
		{
			return new DALNETRADMIterator(this);
		}

		public unsafe void next()
		{
			ULDMIterator.next(this.mULDMIterator);
		}

		public unsafe void previous()
		{
			ULDMIterator.previous(this.mULDMIterator);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isAtEnd()
		{
			return ULDMIterator.isAtEnd(this.mULDMIterator);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isAtBeginning()
		{
			// Reports the native beginning-of-headword test under the shorter public name.
			return ULDMIterator.isAtBeginningOfHeadword(this.mULDMIterator);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isAtFirstTermOfHeadword()
		{
			return ULDMIterator.isAtFirstTermOfHeadword(this.mULDMIterator);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isAtLastTermOfHeadword()
		{
			return ULDMIterator.isAtLastTermOfHeadword(this.mULDMIterator);
		}

		/// <summary>
		/// The 1-based definition id is passed as is; range checking is left to the native call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isDefinitionModifiable(uint definitionID)
		{
			return ULDMIterator.isDefinitionModifiable(this.mULDMIterator, (int)definitionID);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool deleteDefinition(uint definitionID)
		{
			// As in isDefinitionModifiable, the uint id is cast to int, so 2147483648 reaches the
			// native call as -2147483648.
			return ULDMIterator.deleteDefinition(this.mULDMIterator, (int)definitionID);
		}

		/// <summary>
		/// A copy of the term at the iterator's position, with its definitions (1-based ids in the
		/// native calls, index id - 1 here) and features.
		/// </summary>
		public unsafe DALNETRATerm current()
		{
			DALNETRATerm term = new DALNETRATerm();
			// One native string serves as the output buffer for every text read below and is freed
			// only at the end.
			ulstring* text = DALNETRAStringUtilities.newUlString(null);
			// Term string slots are 0 headword, 1 text and 2 part of speech. Number slots are 0
			// language, 1 translation language, 2 part-of-speech rank, 3 definition count and 4
			// feature count.
			ULDMIterator.getTermString(this.mULDMIterator, 0, text);
			term.mHeadword = DALNETRAStringUtilities.convertUlString(text);
			ULDMIterator.getTermString(this.mULDMIterator, 1, text);
			term.mText = DALNETRAStringUtilities.convertUlString(text);
			ULDMIterator.getTermString(this.mULDMIterator, 2, text);
			term.mPartOfSpeech = DALNETRAStringUtilities.convertUlString(text);
			term.mLanguage = (DALNETRALanguage)ULDMIterator.getTermNumber(this.mULDMIterator, 0);
			term.mTranslationLanguage = (DALNETRALanguage)ULDMIterator.getTermNumber(this.mULDMIterator, 1);
			term.mPartOfSpeechRank = ULDMIterator.getTermNumber(this.mULDMIterator, 2);
			// Definition id 0 asks for the term's own features rather than a definition's.
			term.mFeatures = this.features(0u, ULDMIterator.getTermNumber(this.mULDMIterator, 4), text);
			term.mDefinitions = new DALNETRADefinition[ULDMIterator.getTermNumber(this.mULDMIterator, 3)];
			for (uint definitionID = 1u; definitionID <= term.mDefinitions.Length; definitionID++)
			{
				DALNETRADefinition definition = new DALNETRADefinition();
				ULDMIterator.getDefinitionString(this.mULDMIterator, definitionID, 0, text);
				definition.mText = DALNETRAStringUtilities.convertUlString(text);
				ULDMIterator.getDefinitionString(this.mULDMIterator, definitionID, 1, text);
				definition.mPartOfSpeech = DALNETRAStringUtilities.convertUlString(text);
				definition.mPartOfSpeechRank = ULDMIterator.getDefinitionNumber(this.mULDMIterator, definitionID, 0);
				definition.mPriority = ULDMIterator.getDefinitionNumber(this.mULDMIterator, definitionID, 1);
				definition.mFeatures = this.features(definitionID, ULDMIterator.getDefinitionNumber(this.mULDMIterator, definitionID, 2), text);
				term.mDefinitions[definitionID - 1u] = definition;
			}
			DALNETRAStringUtilities.deleteUlString(text);
			return term;
		}

		/// <summary>
		/// Reads count features for one definition, where id 0 means the term itself. For count 3
		/// it asks for indices 0, 1 and 2; each call returns the type while the feature text lands
		/// in the shared buffer.
		/// </summary>
		private unsafe DALNETRAPair<string, uint>[] features(uint definitionID, uint count, ulstring* text)
		{
			DALNETRAPair<string, uint>[] result = new DALNETRAPair<string, uint>[count];
			for (uint index = 0u; index < count; index++)
			{
				uint type = ULDMIterator.getFeature(this.mULDMIterator, definitionID, index, text);
				result[index] = new DALNETRAPair<string, uint>(DALNETRAStringUtilities.convertUlString(text), type);
			}
			return result;
		}

		public unsafe uint getMaxPosition()
		{
			return ULDMIterator.getMaxPosition(this.mULDMIterator);
		}

		public unsafe uint getMinPosition()
		{
			return ULDMIterator.getMinPosition(this.mULDMIterator);
		}

		public unsafe uint getPosition()
		{
			return ULDMIterator.getPosition(this.mULDMIterator);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isRegexMatch()
		{
			return ULDMIterator.isRegexMatch(this.mULDMIterator);
		}

		~DALNETRADMIterator()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Both branches release the native iterator the same way, so disposing and finalizing
		/// behave alike and repeating either is harmless.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ULDMIterator* iterator = this.mULDMIterator;
				if (iterator != null)
				{
					ULDMIterator.destroy(iterator);
					MEMORY.operator_delete(iterator);
					this.mULDMIterator = default(ULDMIterator*);
				}
			}
			else
			{
				this.releaseIterator();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// The finalizer is suppressed because the native memory has already been freed.
			GC.SuppressFinalize(this);
		}
	}
}

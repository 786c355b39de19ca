using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;
using DALNETRA;

namespace DALNETRA
{
	/// <summary>
	/// Owns a 192-byte native dictionary iterator; each constructor allocates its own copy, so
	/// instances never share a native iterator.
	/// </summary>
	public class DALNETRADMIterator : IDisposable
	{
		public unsafe ULDMIterator* mULDMIterator;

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
		/// Copies the other wrapper's native iterator into new memory, giving an independent
		/// position.
		/// </summary>
		public unsafe DALNETRADMIterator(DALNETRADMIterator it)
		{
			ULDMIterator* memory = (ULDMIterator*)MEMORY.operator_new(192u);
			bool constructed = false;
			ULDMIterator* iterator;
			try
			{
				if (memory != null)
				{
					// If construct throws, the flag stays false and finally frees the raw block
					// instead of leaking it.
					iterator = ULDMIterator.construct(memory, it.mULDMIterator);
					constructed = true;
				}
				else
				{
					// When allocation returns null the wrapper holds null, and every later native
					// call receives it unchecked.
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

		/// <summary>
		/// Copies from the given native iterator; the caller keeps ownership of the source pointer.
		/// </summary>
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

		/// <summary>
		/// Clone goes through the copy constructor, so moving the clone does not move this
		/// iterator.
		/// </summary>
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

		/// <summary>
		/// Reports whether the iterator is at the beginning of the current headword, not of the
		/// whole dictionary.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isAtBeginning()
		{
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
		/// The index is passed as is; range checking is left to the native call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isDefinitionModifiable(int definitionIndex)
		{
			return ULDMIterator.isDefinitionModifiable(this.mULDMIterator, definitionIndex);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool deleteDefinition(int definitionIndex)
		{
			return ULDMIterator.deleteDefinition(this.mULDMIterator, definitionIndex);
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

		/// <summary>
		/// The finalizer frees the native iterator if Dispose was never called.
		/// </summary>
		~DALNETRADMIterator()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Both branches destroy, free and null the pointer, so disposing twice does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool b)
		{
			if (b)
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
			GC.SuppressFinalize(this);
		}
	}
}

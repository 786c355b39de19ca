/*
 * Wraps a native string pool in a disposable managed object that owns a 12-byte native allocation.
 * Both constructors allocate that block and build the pool in place, either empty or for a
 * language with a given number of strings, and free the block if construction throws. The other
 * methods forward to the pool. Language values cross between DALNETRALanguage and ULLanguage by
 * numeric cast, so both enumerations must number languages alike. Dispose or the finalizer
 * destroys the pool, frees the block and clears the pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;
using DALNETRA;

namespace DALNETRA
{
	public class DALNETRAStringPool : IDisposable
	{
		public unsafe ULStringPool* mStringPool;

		public unsafe DALNETRAStringPool(DALNETRALanguage lang, uint nStrings)
		{
			ULStringPool* memory = (ULStringPool*)MEMORY.operator_new(12u);
			bool constructed = false;
			ULStringPool* pool;
			try
			{
				if (memory != null)
				{
					pool = ULStringPool.construct(memory, (ULLanguage)lang, nStrings);
					constructed = true;
				}
				else
				{
					// When allocation returns null, the wrapper keeps a null pool, and later
					// forwarding calls pass that null on unchecked.
					pool = default(ULStringPool*);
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
			this.mStringPool = pool;
		}

		public unsafe DALNETRAStringPool()
		{
			ULStringPool* memory = (ULStringPool*)MEMORY.operator_new(12u);
			bool constructed = false;
			ULStringPool* pool;
			try
			{
				if (memory != null)
				{
					pool = ULStringPool.construct(memory);
					constructed = true;
				}
				else
				{
					pool = default(ULStringPool*);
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
			this.mStringPool = pool;
		}

		private unsafe void releaseStringPool()
		{
			ULStringPool* pool = this.mStringPool;
			if (pool != null)
			{
				ULStringPool.destroy(pool);
				MEMORY.operator_delete(pool);
				this.mStringPool = default(ULStringPool*);
			}
		}

		public unsafe void clear()
		{
			ULStringPool.clear(this.mStringPool);
		}

		public unsafe void reset(uint nStrings)
		{
			ULStringPool.reset(this.mStringPool, nStrings);
		}

		public unsafe uint getPoolSize()
		{
			return ULStringPool.getPoolSize(this.mStringPool);
		}

		public unsafe DALNETRALanguage getLanguage()
		{
			return (DALNETRALanguage)ULStringPool.getLanguage(this.mStringPool);
		}

		public unsafe void setLanguage(DALNETRALanguage lang)
		{
			ULStringPool.setLanguage(this.mStringPool, (ULLanguage)lang);
		}

		~DALNETRAStringPool()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Both branches release the pool the same way and null the pointer. A second Dispose, or
		/// the finalizer afterwards, therefore does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ULStringPool* pool = this.mStringPool;
				if (pool != null)
				{
					ULStringPool.destroy(pool);
					MEMORY.operator_delete(pool);
					this.mStringPool = default(ULStringPool*);
				}
			}
			else
			{
				this.releaseStringPool();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

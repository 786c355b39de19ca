/*
 * Wraps a natively allocated renderer-options object and exposes its match limits, match mode and
 * display flags as get/set pairs. The constructor allocates and builds the native object, and each
 * accessor forwards the owned pointer and its argument straight to the matching native function,
 * with no managed copy of any value. Dispose, completed in the other part of this partial class,
 * destroys and frees the object and nulls the pointer; accessors called after that pass null to
 * native code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;
using DALNETRA;

namespace DALNETRA
{
	public partial class DALNETRARendererOptions : IDisposable
	{
		/// <summary>
		/// Owned native object allocated in the constructor with a fixed size of 148 bytes, which
		/// must match the native type.
		/// </summary>
		public unsafe ULRendererOptions* mRendererOptions;

		public unsafe DALNETRARendererOptions()
		{
			// The flag tracks whether construction finished; if construct throws, the finally
			// block frees the raw memory so nothing leaks.
			ULRendererOptions* memory = (ULRendererOptions*)MEMORY.operator_new(148u);
			bool constructed = false;
			ULRendererOptions* options;
			try
			{
				if (memory != null)
				{
					// The returned pointer becomes the owned one that Dispose later destroys and
					// frees.
					options = ULRendererOptions.construct(memory);
					constructed = true;
				}
				else
				{
					// If allocation returns null the pointer stays null, and every accessor then
					// passes null to native code.
					options = default(ULRendererOptions*);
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
			// The field is set only after the try/finally completes, so if construct throws it
			// keeps its default null and the finalizer's Dispose finds nothing to free.
			this.mRendererOptions = options;
		}

		public unsafe uint getMaxMatchingTerms()
		{
			return ULRendererOptions.getMaxMatchingTerms(this.mRendererOptions);
		}

		/// <summary>
		/// The count is forwarded unchanged; no range check is made on the managed side.
		/// </summary>
		public unsafe void setMaxMatchingTerms(uint n)
		{
			ULRendererOptions.setMaxMatchingTerms(this.mRendererOptions, n);
		}

		public unsafe uint getMaxStemmedTerms()
		{
			return ULRendererOptions.getMaxStemmedTerms(this.mRendererOptions);
		}

		public unsafe void setMaxStemmedTerms(uint n)
		{
			ULRendererOptions.setMaxStemmedTerms(this.mRendererOptions, n);
		}

		public unsafe uint getMatchMode()
		{
			return ULRendererOptions.getMatchMode(this.mRendererOptions);
		}

		/// <summary>
		/// The mode is a raw uint, and nothing here limits which values are accepted.
		/// </summary>
		public unsafe void setMatchMode(uint n)
		{
			ULRendererOptions.setMatchMode(this.mRendererOptions, n);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasAddWordMarks()
		{
			return ULRendererOptions.hasAddWordMarks(this.mRendererOptions);
		}

		/// <summary>
		/// The flag is marshalled as a single byte to match the native boolean.
		/// </summary>
		public unsafe void setAddWordMarks([MarshalAs(UnmanagedType.U1)] bool b)
		{
			ULRendererOptions.setAddWordMarks(this.mRendererOptions, b);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasAddTermIDs()
		{
			return ULRendererOptions.hasAddTermIDs(this.mRendererOptions);
		}

		public unsafe void setAddTermIDs([MarshalAs(UnmanagedType.U1)] bool b)
		{
			ULRendererOptions.setAddTermIDs(this.mRendererOptions, b);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasUseRegexDisplay()
		{
			return ULRendererOptions.hasUseRegexDisplay(this.mRendererOptions);
		}

		public unsafe void setUseRegexDisplay([MarshalAs(UnmanagedType.U1)] bool b)
		{
			ULRendererOptions.setUseRegexDisplay(this.mRendererOptions, b);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasEnableTTS()
		{
			return ULRendererOptions.hasEnableTTS(this.mRendererOptions);
		}

		public unsafe void setEnableTTS([MarshalAs(UnmanagedType.U1)] bool b)
		{
			ULRendererOptions.setEnableTTS(this.mRendererOptions, b);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasShowExpressions()
		{
			return ULRendererOptions.hasShowExpressions(this.mRendererOptions);
		}

		public unsafe void setShowExpressions([MarshalAs(UnmanagedType.U1)] bool b)
		{
			ULRendererOptions.setShowExpressions(this.mRendererOptions, b);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool hasStemSearchTerm()
		{
			return ULRendererOptions.hasStemSearchTerm(this.mRendererOptions);
		}

		public unsafe void setStemSearchTerm([MarshalAs(UnmanagedType.U1)] bool b)
		{
			ULRendererOptions.setStemSearchTerm(this.mRendererOptions, b);
		}

		/// <summary>
		/// Calls the protected Dispose overload of this partial class and skips finalization
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			// SuppressFinalize comes second, so if Dispose(true) throws, the finalizer stays
			// registered and can still release the native object.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace DALNETRA
{
	public partial class DALNETRARendererOptions
	{
		/// <summary>
		/// The finalizer frees the native options if Dispose was never called.
		/// </summary>
		~DALNETRARendererOptions()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Destroys, frees and nulls the native options, so disposing twice does nothing.
		/// </summary>
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			ULRendererOptions* options = this.mRendererOptions;
			if (options != null)
			{
				ULRendererOptions.destroy(options);
				MEMORY.operator_delete(options);
				this.mRendererOptions = default(ULRendererOptions*);
			}
		}
	}
}

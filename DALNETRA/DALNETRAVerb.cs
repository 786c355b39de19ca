/*
 * Owns one native ULVerb of 36 bytes, built by Module1.xd either empty or from an existing ULVerb.
 * getULVerb passes it with a caller's ULVerb to Module1.zn, which is how DALNETRADataManager fills
 * the temporaries it gives the engine. Dispose tears the native object down with Module1.xe and
 * Module1.delete and resets the pointer to null.
 */
using System;
using System.Runtime.InteropServices;

namespace DALNETRA
{
	public class DALNETRAVerb : IDisposable
	{
		private unsafe ULVerb* verb;

		private unsafe void freeULVerb()
		{
			ULVerb* pulVerb;
			pulVerb = verb;
			if(pulVerb != null)
			{		
                Module1.xe(pulVerb);
				Module1.delete(pulVerb);
				verb = null;
			}
		}

		/// <summary>
		/// DALNETRADataManager.getVerb calls this constructor. v stays owned by that caller, which
		/// frees it after this returns.
		/// </summary>
		public unsafe DALNETRAVerb(ULVerb* v)
		{
			ULVerb* pulVerb;

			pulVerb = (ULVerb*) Module1.@new(36);
			try
			{
				if(pulVerb != null)
                    verb = Module1.xd(pulVerb, v);
			}
			catch
			{
				// Frees the raw 36 bytes if Module1.xd throws, since verb has not been set yet.
				Module1.delete(pulVerb);
				throw;
			}
		}

		public unsafe DALNETRAVerb()
		{
			ULVerb* pulVerb;

			pulVerb = (ULVerb*) Module1.@new(36);
			try
			{
				if(pulVerb != null)
                    verb = Module1.xd(pulVerb);
			}
			catch
			{
				Module1.delete(pulVerb);
				throw;
			}
		}

		private unsafe void releaseULVerb()
		{
			ULVerb* pulVerb;
			pulVerb = verb;
			if(pulVerb != null)
			{		
                Module1.xe(pulVerb);
				Module1.delete(pulVerb);
				verb = null;
			}
		}

        /// <summary>
        /// The caller supplies v and frees it later, while this object's own ULVerb stays owned
        /// here.
        /// </summary>
        public unsafe void getULVerb(ULVerb* v)
        {
            Module1.zn(v, verb);
        }

        /// <summary>
        /// Both branches run the same teardown, and the null check with the reset makes repeated
        /// Dispose calls do nothing.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
                ULVerb* pulVerb;
                
                pulVerb = verb;
				if(pulVerb != null)
				{		
                    Module1.xe(pulVerb); 
					Module1.delete(pulVerb);
					verb = null;
				}
			}
			else
			{
				freeULVerb();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

using System;
using System.Runtime.InteropServices;

namespace DALNETRA
{
	/// <summary>
	/// Owns one native ULTranslator held in a 300-byte block. Dispose releases it and nulls the
	/// pointer, so disposing twice does nothing.
	/// </summary>
	public class DALNETRATranslator : IDisposable
	{
		private unsafe ULTranslator* translator;

		private unsafe void freeULTranslator()
		{
			ULTranslator* pulTranslator;
			pulTranslator = translator;
			if(pulTranslator != null)
			{				
                Module1.zj(pulTranslator);
				Module1.delete(pulTranslator);
				translator = null;
			}
		}

		public unsafe DALNETRATranslator(DALNETRADataManager dataManager)
		{
			ULTranslator* pulTranslator;

			// If construction throws, the block is deleted and the exception rethrown; translator
			// stays null when allocation returns null.
			pulTranslator = (ULTranslator*) Module1.@new(300);
			try
			{
				if(pulTranslator != null)
					translator = Module1.zi(pulTranslator, dataManager.getULDataManager());
			}
			catch
			{
				Module1.delete(pulTranslator);
				throw;
			}
		}

		public unsafe DALNETRATranslator()
		{
			ULTranslator* pulTranslator;

			pulTranslator = (ULTranslator*) Module1.@new(300);
			try
			{
				if(pulTranslator != null)
					translator = Module1.zi(pulTranslator);
			}
			catch
			{
				Module1.delete(pulTranslator);
				throw;
			}
		}

		private unsafe void releaseULTranslator()
		{
			ULTranslator* pulTranslator;
			pulTranslator = translator;
			if(pulTranslator != null)
			{				
                Module1.zj(pulTranslator);
				Module1.delete(pulTranslator);
				translator = null;
			}
		}

		/// <summary>
		/// dataManager must not be null, because its pointer is read here.
		/// </summary>
		public unsafe void setDataManager(DALNETRADataManager dataManager)
		{
          	Module1.zk(translator, dataManager.getULDataManager());
		}
		
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool flag)
		{
			if(flag)
			{
				ULTranslator* pulTranslator;
				pulTranslator = translator;

				if(pulTranslator != null)
				{					
                    Module1.zj(pulTranslator);
					Module1.delete(pulTranslator);
					translator = null;
				}
			}
			else
			{
				freeULTranslator();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

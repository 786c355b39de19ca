using System;
using System.Runtime.InteropServices;

namespace DALNETRA
{
	/// <summary>
	/// Owns one native ULDataManager held in a 72-byte block. Dispose releases it once and nulls
	/// the pointer, so a repeat Dispose does nothing.
	/// </summary>
	public class DALNETRADataManager : IDisposable
	{
		private unsafe ULDataManager* dataManager;

		private unsafe void freeULDataManager()
		{
			ULDataManager* pulDataManager;
			pulDataManager = dataManager;
			if(pulDataManager != null)
			{				
                Module1.vm(pulDataManager);
				Module1.delete(pulDataManager);
				dataManager = null;
			}
		}

		public unsafe DALNETRADataManager()
		{
			ULDataManager* pulDataManager;

			// If construction throws, the block is deleted and the exception rethrown; dataManager
			// stays null when allocation returns null.
			pulDataManager = (ULDataManager*) Module1.@new(72);
			try
			{
				if(pulDataManager != null)
					dataManager = Module1.vl(pulDataManager);
			}
			catch
			{
				Module1.delete(pulDataManager);
				throw;
			}
		}

		private unsafe void releaseULDataManager()
		{
			ULDataManager* pulDataManager;
			pulDataManager = dataManager;
			if(pulDataManager != null)
			{				
                Module1.vm(pulDataManager);
				Module1.delete(pulDataManager);
				dataManager = null;
			}
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool init()
		{
			return Module1.vn(dataManager);
		}

		public unsafe void clear()
		{
            Module1.vo(dataManager);
		}

		public unsafe void addAllowedLanguagePair(DALNETRALanguage lang1, DALNETRALanguage lang2)
		{
            Module1.vt(dataManager, (ULLanguage) lang1, (ULLanguage) lang2);
		}

		public unsafe void addAllowedProduct( uint product )
		{
            Module1.vu(dataManager, product);
		}

		public unsafe void clearRendererStrings()
		{
			Module1.ww(dataManager);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isConjugationLanguageAvailable(DALNETRALanguage lang)
		{
            return Module1.wh(dataManager, (ULLanguage) lang);
		}

		/// <summary>
		/// Returns the raw pointer without handing over ownership. It stays valid only until this
		/// object is disposed.
		/// </summary>
		public unsafe ULDataManager* getULDataManager()
		{
			return dataManager;
		}

		/// <summary>
		/// Writes straight into the native object at byte offset 68, the last 4 bytes of the
		/// 72-byte block. The offset must match the native layout.
		/// </summary>
		public unsafe void setPlatform(int platform)
		{
            *((int*) ((byte*) dataManager + 68)) = platform;
		}

		/// <summary>
		/// A negative trial is cast to uint, so -1 becomes 4294967295.
		/// </summary>
		public unsafe void setTrialPeriod(int trial)
		{
            Module1.vx(dataManager, (uint) trial);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isExpired( DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wa(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public unsafe bool isRegistered(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wb(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		public unsafe uint daysUsed(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wc(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		public unsafe uint daysLeft(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product)
		{
            return Module1.wd(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product);
		}

		/// <summary>
		/// Year, month and day are cast to uint, so negative values wrap instead of failing.
		/// </summary>
		public unsafe void useProduct(DALNETRALanguage lang1, DALNETRALanguage lang2, uint product, int year, int month, int day)
		{
            Module1.we(dataManager, (ULLanguage) lang1, (ULLanguage) lang2, (uint) product, (uint) year, (uint) month, (uint) day);
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool flag)
		{
			if (flag)
			{
					ULDataManager* ptr = dataManager;
					if (ptr != null)
					{
                        Module1.vm(ptr);
						Module1.delete(ptr);
						dataManager = null;
					}
				return;
			}
			freeULDataManager();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}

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
		
		/// <summary>
		/// Searches text from lang1 into lang2 in the product's modules with the options' search type
		/// (stemmed or regex, with its regex flags) and puts the terms found in iterator, positioned
		/// at the first; returns how many were found.
		/// </summary>
		public unsafe int search(string text, DALNETRALanguage lang1, DALNETRALanguage lang2, uint product, DALNETRASearchOptions options, DALNETRADMIterator iterator)
		{
			ULSearchOptions* nativeOptions = (ULSearchOptions*) MEMORY.operator_new(248u);
			options.convertULSearchOptions(nativeOptions);
			ulstring* textString = DALNETRAStringUtilities.newUlString(text);
			int result = Module1.zl(translator, textString, (ULLanguage) lang1, (ULLanguage) lang2, product, nativeOptions, iterator.mULDMIterator);
			DALNETRAStringUtilities.deleteUlString(textString);
			ULSearchOptions.destroy(nativeOptions);
			MEMORY.operator_delete(nativeOptions);
			return result;
		}

		/// <summary>
		/// The terms from the iterator's position on as XHTML, as many as the options allow; the
		/// iterator does not move.
		/// </summary>
		public unsafe string render(DALNETRADMIterator iterator, DALNETRARendererOptions options)
		{
			ulstring* result = DALNETRAStringUtilities.newUlString(null);
			Module1.zm(translator, iterator.mULDMIterator, options.mRendererOptions, result);
			return DALNETRAStringUtilities.takeUlString(result);
		}

		/// <summary>
		/// The term at the iterator's position as XHTML.
		/// </summary>
		public unsafe string renderCurrentTerm(DALNETRADMIterator iterator, DALNETRARendererOptions options)
		{
			ulstring* result = DALNETRAStringUtilities.newUlString(null);
			Module1.zo(translator, iterator.mULDMIterator, options.mRendererOptions, result);
			return DALNETRAStringUtilities.takeUlString(result);
		}

		/// <summary>
		/// The see-also block of the terms from the iterator's position on; empty when there is none.
		/// </summary>
		public unsafe string renderSeeAlso(DALNETRADMIterator iterator, DALNETRARendererOptions options)
		{
			ulstring* result = DALNETRAStringUtilities.newUlString(null);
			Module1.zp(translator, iterator.mULDMIterator, options.mRendererOptions, result);
			return DALNETRAStringUtilities.takeUlString(result);
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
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

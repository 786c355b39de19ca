using System;
using DALNETRA;
using raltetia;
using raltetia.Tools;

namespace ObneTro
{
    /// <summary>
    /// Runs the dictionary tool's lookups through the engine and keeps the terms of the last one,
    /// so the page can find a user addition again by its term id.
    /// </summary>
    public static class ObneTroSearchFacility
    {
        private static DALNETRADMIterator lastSearchIterator = null;

        /// <summary>
        /// Looks text up in module with options (null for the defaults: a stemmed search), renders
        /// at most maxMatching matching and maxStemmed stemmed terms into mainBlock and their
        /// see-also headwords into seeAlsoBlock; returns the number of terms found.
        /// </summary>
        public static int performSearch(string text, ULModuleInfo module, DALNETRASearchOptions options, uint maxMatching, uint maxStemmed,
            bool addWordMarks, bool addTermIDs, out string mainBlock, out string seeAlsoBlock)
        {
            AltaLor.SetRendererStringsForSearchIn(module);
            return performSearch(AltaLor.DataManager, text, module, options, maxMatching, maxStemmed, addWordMarks, addTermIDs, out mainBlock, out seeAlsoBlock);
        }

        /// <summary>
        /// The search of performSearch in the given data manager, whose renderer strings are already set.
        /// </summary>
        public static int performSearch(DALNETRADataManager dataManager, string text, ULModuleInfo module, DALNETRASearchOptions options, uint maxMatching, uint maxStemmed,
            bool addWordMarks, bool addTermIDs, out string mainBlock, out string seeAlsoBlock)
        {
            DALNETRADMIterator iterator = new DALNETRADMIterator();
            using (DALNETRATranslator translator = new DALNETRATranslator(dataManager))
            using (DALNETRARendererOptions rendererOptions = new DALNETRARendererOptions())
            {
                int count = translator.search(text, module.SearchLanguage, module.TranslationLanguage, module.Product,
                    options ?? new DALNETRASearchOptions(), iterator);
                rendererOptions.setMaxMatchingTerms(maxMatching);
                rendererOptions.setMaxStemmedTerms(maxStemmed);
                rendererOptions.setAddWordMarks(addWordMarks);
                rendererOptions.setAddTermIDs(addTermIDs);
                mainBlock = translator.render(iterator, rendererOptions);
                seeAlsoBlock = translator.renderSeeAlso(iterator, rendererOptions);
                if (lastSearchIterator != null)
                {
                    lastSearchIterator.Dispose();
                }
                lastSearchIterator = iterator;
                return count;
            }
        }

        /// <summary>
        /// An iterator over the last search's terms, positioned at the term with this id (the term id
        /// the renderer writes), or null when the last search has no such term.
        /// </summary>
        public static DALNETRADMIterator IteratorFromLastSearchForTerm(uint termID)
        {
            if (lastSearchIterator == null)
            {
                return null;
            }
            DALNETRADMIterator iterator = lastSearchIterator.clone();
            while (!iterator.isAtEnd())
            {
                if (iterator.getPosition() == termID)
                {
                    return iterator;
                }
                iterator.next();
            }
            iterator.Dispose();
            return null;
        }
    }
}

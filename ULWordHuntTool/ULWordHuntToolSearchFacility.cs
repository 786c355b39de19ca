using System;
using System.ComponentModel;
using DALNETRA;
using raltetia;
using raltetia.Tools;

namespace ULWordHuntTool {

    /// <summary>
    /// Runs the word hunt's regular-expression search on the search worker's thread and reports the
    /// results to the page in chunks; it touches no UI.
    /// </summary>
    public static class ULWordHuntToolSearchFacility {

        /// <summary>
        /// Searches the state's text as a regular expression in its module with its options and
        /// reports each term's XHTML with ReportProgress; returns the number of terms reported.
        /// </summary>
        public static int PerformSearch(BackgroundWorker worker, ULWordHuntToolState state) {
            return PerformRegexSearch(worker, AltaLor.DataManager, state.SearchText, state.Module, state.WholeWordsOnly, state.IgnoreAccents, state.IgnoreCapitalization);
        }

        /// <summary>
        /// The search of PerformSearch in the given data manager (a name of its own, so that calling it
        /// loads no WPF type); a null option keeps the engine's default. Stops when the worker's
        /// cancellation is pending.
        /// </summary>
        public static int PerformRegexSearch(BackgroundWorker worker, DALNETRADataManager dataManager, string text, ULModuleInfo module,
            bool? wholeWordsOnly, bool? ignoreAccents, bool? ignoreCapitalization) {
            DALNETRASearchOptions options = new DALNETRASearchOptions();
            options.mSearchType = DALNETRASearchType.kULRegexSearch;
            if (wholeWordsOnly != null) {
                options.mRegexOptions.mWholeWordsOnly = wholeWordsOnly.Value;
            }
            if (ignoreAccents != null) {
                options.mRegexOptions.mIgnoreAccents = ignoreAccents.Value;
            }
            if (ignoreCapitalization != null) {
                options.mRegexOptions.mCaseSensitive = !ignoreCapitalization.Value;
            }
            int hits = 0;
            using (DALNETRATranslator translator = new DALNETRATranslator(dataManager))
            using (DALNETRARendererOptions rendererOptions = new DALNETRARendererOptions())
            using (DALNETRADMIterator iterator = new DALNETRADMIterator()) {
                translator.search(text, module.SearchLanguage, module.TranslationLanguage, module.Product, options, iterator);
                rendererOptions.setAddWordMarks(true);
                uint span = Math.Max(1u, iterator.getMaxPosition() - iterator.getMinPosition());
                while (!iterator.isAtEnd() && !worker.CancellationPending) {
                    string html = translator.renderCurrentTerm(iterator, rendererOptions);
                    hits++;
                    worker.ReportProgress((int) ((iterator.getPosition() - iterator.getMinPosition()) * 100 / span), html);
                    iterator.next();
                }
            }
            return hits;
        }
    }
}

/*
 * Checks two search paths against an engine built by SampleEngine.Create: the lookup, which
 * renders HTML for a main block and a see-also block, and the word hunt, which runs a regex search
 * through a BackgroundWorker. The lookup keeps state from its last call, so
 * IteratorFromLastSearchForTerm can only resolve ids after performSearch has run, and only ids
 * taken from that search's markup. The word-hunt tests change one option at a time and compare hit
 * counts.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using DALNETRA;
using ObneTro;
using raltetia.Tools;
using ULWordHuntTool;
using Xunit;

namespace Suite.Tests
{
    public class SearchFacilityTests
    {
        /// <summary>
        /// The two directions differ only in language order; the lookup tests use English to French
        /// and the word hunt uses French to English.
        /// </summary>
        private static readonly ULModuleInfo EnglishFrench = new ULModuleInfo(DALNETRALanguage.kULEnglish, DALNETRALanguage.kULFrench, DALNETRAProduct.kULValdavanProduct);
        private static readonly ULModuleInfo FrenchEnglish = new ULModuleInfo(DALNETRALanguage.kULFrench, DALNETRALanguage.kULEnglish, DALNETRAProduct.kULValdavanProduct);

        [Fact]
        public void LookupDrawsDefinitionsSectionsAndSeeAlso()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            dm.setRendererString(DALNETRARendererString.kXHTMLStringSynonyms, "Synonyms");
            string main, seeAlso;
            Assert.Equal(1, ObneTroSearchFacility.performSearch(dm, "cat", EnglishFrench, null, 80, 5, true, true, out main, out seeAlso));
            Assert.Contains("<span class=\"w\">cat</span>", main);
            Assert.Contains("<span class=\"dW\">chat</span>", main);
            Assert.Contains("<span class=\"dW\">matou</span>", main);
            Assert.Contains("Synonyms", main);
            // Plain sample entries render without termid attributes, while a term added through
            // addTerm renders with them, as the next test relies on.
            Assert.DoesNotContain("termid", main);
            Assert.Contains("<span class=\"w\">kitten</span>", seeAlso);
        }

        [Fact]
        public void TermIdOfAnAdditionLeadsBackToItsTerm()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            dm.addTerm("dog", "noun", 3, "chien", "nm", 3, DALNETRALanguage.kULEnglish, DALNETRALanguage.kULFrench, DALNETRAProduct.kULValdavanProduct, SampleEngine.TempDirectory());
            string main, seeAlso;
            ObneTroSearchFacility.performSearch(dm, "dog", EnglishFrench, null, 80, 5, true, true, out main, out seeAlso);
            // Captures the term id and then the definition id; if the markup lacks them the groups
            // are empty and uint.Parse throws, failing the test.
            Match ids = Regex.Match(main, "termid=\"(\\d+)\" defid=\"(\\d+)\"");
            DALNETRADMIterator it = ObneTroSearchFacility.IteratorFromLastSearchForTerm(uint.Parse(ids.Groups[1].Value));
            Assert.Equal("dog", it.current().mHeadword);
            Assert.True(it.isDefinitionModifiable(uint.Parse(ids.Groups[2].Value)));
            // An id that the last search did not produce yields null rather than an exception.
            Assert.Null(ObneTroSearchFacility.IteratorFromLastSearchForTerm(999u));
        }

        /// <summary>
        /// A null option is passed through unchanged, so each call sets only the option under test.
        /// </summary>
        private static int Hunt(DALNETRADataManager dm, string text, bool? wholeWords, bool? ignoreAccents, bool? ignoreCaps)
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            return ULWordHuntToolSearchFacility.PerformRegexSearch(worker, dm, text, FrenchEnglish, wholeWords, ignoreAccents, ignoreCaps);
        }

        [Fact]
        public void WordHuntHonoursEachOption()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            Assert.Equal(1, Hunt(dm, "ete", null, true, null));
            Assert.Equal(0, Hunt(dm, "ete", null, false, null));
            Assert.Equal(1, Hunt(dm, "france", null, null, true));
            Assert.Equal(0, Hunt(dm, "france", null, null, false));
            // With whole words "chat" finds one entry; allowing partial matches raises the count
            // to three.
            Assert.Equal(1, Hunt(dm, "chat", true, null, null));
            Assert.Equal(3, Hunt(dm, "chat", false, null, null));
        }

        [Fact]
        public void WordHuntReportsChunksAndStopsWhenCancelled()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            string chunk = null;
            // The handler cancels on the first progress report, so the same search that found
            // three hits above stops after one.
            worker.ProgressChanged += (s, e) => { chunk = (string)e.UserState; worker.CancelAsync(); };
            Assert.Equal(1, ULWordHuntToolSearchFacility.PerformRegexSearch(worker, dm, "chat", FrenchEnglish, false, null, null));
            Assert.Contains("<span class=\"w\">chat</span>", chunk);
        }
    }
}

/*
 * Runs the data manager end to end over the sample dictionaries. Each test builds its own manager
 * through SampleEngine, so no module, addition or trial record carries over between tests.
 */
using System;
using System.IO;
using DALNETRA;
using Xunit;

namespace Suite.Tests
{
    /// <summary>A data manager set up as AltaLor sets it up, over the sample data in dictionaries/.</summary>
    internal static class SampleEngine
    {
        public static DALNETRADataManager Create()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test binaries' folder to the nearest ancestor containing
            // dictionaries, whatever the build output depth.
            while (!Directory.Exists(Path.Combine(dir.FullName, "dictionaries")))
            {
                dir = dir.Parent;
            }
            DALNETRADataManager dm = new DALNETRADataManager();
            Assert.True(dm.init());
            dm.addAllowedProduct(DALNETRAProduct.kULValdavanProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULConciseProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULMedicalProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULRenmelixGeneralProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULRenmelixManualProduct);
            DirectoryInfo dictionaries = new DirectoryInfo(Path.Combine(dir.FullName, "dictionaries"));
            foreach (FileInfo file in dictionaries.GetFiles("*.uld"))
            {
                Assert.Equal(DALNETRAAddDictionaryError.kULAddDictionaryNoError, dm.addDictionaryModule(file.DirectoryName + @"\" + file.Name));
            }
            foreach (FileInfo file in dictionaries.GetFiles("*.ulc"))
            {
                dm.addStemmingModule(file.FullName);
            }
            // The trial test counts against this ten-day period.
            dm.setTrialPeriod(10);
            dm.setPlatform((int)DALNETRAPlatform.kRalteTia);
            return dm;
        }

        public static string TempDirectory()
        {
            // A GUID-named folder per call keeps each test's additions file apart.
            string dir = Path.Combine(Path.GetTempPath(), "ultests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public class EngineTests
    {
        private const DALNETRALanguage En = DALNETRALanguage.kULEnglish;
        private const DALNETRALanguage Fr = DALNETRALanguage.kULFrench;

        [Fact]
        public void SampleModuleIsLoadedAndAModuleOfAnotherProductIsRefused()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            DALNETRAModuleType[] modules = dm.getDictionaryList();
            Assert.Single(modules);
            Assert.Equal(En, modules[0].mFirstLanguage);
            Assert.Equal(Fr, modules[0].mSecondLanguage);
            Assert.Equal(DALNETRAProduct.kULValdavanProduct, modules[0].mProduct);

            // Product 7 is not among the allowed products, so the module is refused and the list
            // keeps only the sample module.
            string file = Path.Combine(SampleEngine.TempDirectory(), "other.uld");
            File.WriteAllText(file, "module | English | German | 7\n");
            Assert.Equal(DALNETRAAddDictionaryError.kULAddDictionaryWrongProduct, dm.addDictionaryModule(file));
            Assert.Single(dm.getDictionaryList());
        }

        [Fact]
        public void StemmedFormFindsItsLemma()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            using (DALNETRATranslator translator = new DALNETRATranslator(dm))
            using (DALNETRADMIterator it = new DALNETRADMIterator())
            {
                // "mice" is not a headword itself, so the single hit is the lemma its stem
                // reaches; the French case checks the same in the other direction.
                Assert.Equal(1, translator.search("mice", En, Fr, DALNETRAProduct.kULValdavanProduct, new DALNETRASearchOptions(), it));
                Assert.Equal("mouse", it.current().mHeadword);
                Assert.Equal(1, translator.search("chevaux", Fr, En, DALNETRAProduct.kULValdavanProduct, new DALNETRASearchOptions(), it));
                Assert.Equal("cheval", it.current().mHeadword);
            }
        }

        [Fact]
        public void UserAdditionIsAddedFoundAndDeletedButADictionaryDefinitionIsNotModifiable()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            string dir = SampleEngine.TempDirectory();
            Assert.True(dm.addTerm("dog", "noun", 3, "chien", "nm", 3, En, Fr, DALNETRAProduct.kULValdavanProduct, dir));
            // A fresh manager loading the additions file with result 0 shows that addTerm wrote
            // English-French-additions.uld into dir in a loadable form.
            Assert.Equal(0, SampleEngine.Create().addDictionaryModule(Path.Combine(dir, "English-French-additions.uld")));

            using (DALNETRATranslator translator = new DALNETRATranslator(dm))
            using (DALNETRADMIterator it = new DALNETRADMIterator())
            {
                Assert.Equal(1, translator.search("dog", En, Fr, DALNETRAProduct.kULValdavanProduct, new DALNETRASearchOptions(), it));
                Assert.Equal("chien", it.current().mDefinitions[0].mText);
                // Definition ids are 1-based. The user term's one definition can be changed and
                // deleted, after which searching for dog finds nothing.
                Assert.True(it.isDefinitionModifiable(1u));
                Assert.True(it.deleteDefinition(1u));
                Assert.Equal(0, translator.search("dog", En, Fr, DALNETRAProduct.kULValdavanProduct, new DALNETRASearchOptions(), it));

                // cat comes from the sample dictionary, not the additions, so its definition can
                // be neither modified nor deleted.
                translator.search("cat", En, Fr, DALNETRAProduct.kULValdavanProduct, new DALNETRASearchOptions(), it);
                Assert.False(it.isDefinitionModifiable(1u));
                Assert.False(it.deleteDefinition(1u));
            }
        }

        [Fact]
        public void AdditionWithALineBreakLoadsAgain()
        {
            string dir = SampleEngine.TempDirectory();
            // The definition holds a CR LF pair, which must not break the saved file when it is
            // read back.
            Assert.True(SampleEngine.Create().addTerm("dog", "noun", 3, "chien\r\nde garde", "nm", 3, En, Fr, DALNETRAProduct.kULValdavanProduct, dir));
            Assert.Equal(0, SampleEngine.Create().addDictionaryModule(Path.Combine(dir, "English-French-additions.uld")));
        }

        [Fact]
        public void AutoCompleteGivesTheFirstDefinitionOfTheExactHeadword()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            // Autocomplete needs an exact headword: cat gives its first definition, and the prefix
            // ca gives the empty string.
            Assert.Equal("chat", dm.autoCompleteFlashcard("cat", En, Fr, DALNETRAProduct.kULValdavanProduct));
            Assert.Equal("", dm.autoCompleteFlashcard("ca", En, Fr, DALNETRAProduct.kULValdavanProduct));
        }

        [Fact]
        public void VerbTensesAndFormsAsTheConjugationPageAsks()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            Assert.True(dm.isConjugationLanguageAvailable(Fr));
            // parlons is a conjugated form, so the match is its infinitive.
            Assert.Equal(new[] { "parler" }, dm.getMatchingVerbs(Fr, "parlons", false, 20, true, true));
            // be matches as an infinitive and become only as a prefix. With separateGroups true,
            // an empty string splits the two groups.
            Assert.Equal(new[] { "be", "", "become" }, dm.getMatchingVerbs(En, "be", false, 20, true, true));
            DALNETRAVerb verb;
            Assert.True(dm.getVerb(Fr, "parler", out verb));
            int[] tenses = dm.getTenses(Fr, verb, false);
            Assert.Equal(6, tenses.Length);
            Assert.Equal("Present", dm.getTenseName(Fr, tenses[0]));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, dm.getPersons(Fr, verb, tenses[0]));
            // Person 4 renders as pronoun, separator, then form.
            Assert.Equal("nous\tparlons", dm.getConjugationDisplayText(Fr, verb, '\t', tenses[0], 4));
            // Tense 6, asked for its first listed person, yields no pronoun, so the text starts
            // with the separator.
            Assert.Equal("\tparlé", dm.getConjugationDisplayText(Fr, verb, '\t', 6, dm.getPersons(Fr, verb, 6)[0]));
        }

        [Fact]
        public void RegistrationKeyIsRefused()
        {
            DALNETRADataManager dm = SampleEngine.Create();
            DALNETRARegistrationInfo info = new DALNETRARegistrationInfo();
            // The key is refused, yet info is still filled with the day passed in and the platform
            // set by SampleEngine.Create.
            Assert.False(dm.submitRegistrationKey("ABCD-1234-EFGH", 2024, 5, 17, info));
            Assert.False(info.mRegistered);
            Assert.Equal(17u, info.mDay);
            Assert.Equal(DALNETRAPlatform.kRalteTia, info.mPlatform);
            Assert.False(dm.isRegistered(En, Fr, DALNETRAProduct.kULValdavanProduct));
        }

        [Fact]
        public void TrialExpiresAfterTheTrialPeriodInBothDirections()
        {
            DateTime today = DateTime.Today;
            DALNETRADataManager dm = SampleEngine.Create();
            // The first use is recorded for Fr to En but queried for En to Fr. The test expects
            // one trial clock for both directions, so on day one all 10 days remain.
            dm.useProduct(Fr, En, DALNETRAProduct.kULValdavanProduct, today.Year, today.Month, today.Day);
            Assert.False(dm.isExpired(En, Fr, DALNETRAProduct.kULValdavanProduct));
            Assert.Equal(10u, dm.daysLeft(En, Fr, DALNETRAProduct.kULValdavanProduct));

            // A second manager records a first use ten days back, and its key storage strings are
            // copied into dm. The test expects that earlier date to win over today's: 10 days used
            // against a period of 10 means expired, an empty autocomplete and 0 days left.
            DALNETRADataManager earlier = SampleEngine.Create();
            DateTime firstUse = today.AddDays(-10);
            earlier.useProduct(En, Fr, DALNETRAProduct.kULValdavanProduct, firstUse.Year, firstUse.Month, firstUse.Day);
            foreach (string record in earlier.getKeyStorageStrings())
            {
                dm.addKeyStorageString(record);
            }
            dm.useProduct(En, Fr, DALNETRAProduct.kULValdavanProduct, today.Year, today.Month, today.Day);
            Assert.True(dm.isExpired(Fr, En, DALNETRAProduct.kULValdavanProduct));
            Assert.Equal("", dm.autoCompleteFlashcard("cat", En, Fr, DALNETRAProduct.kULValdavanProduct));
            Assert.Equal(0u, dm.daysLeft(En, Fr, DALNETRAProduct.kULValdavanProduct));
        }
    }
}

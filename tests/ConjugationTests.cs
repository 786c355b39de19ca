using System;
using System.IO;
using DALNETRA;
using ULConjugationTool;
using Xunit;

namespace Suite.Tests
{
    public class ConjugationTests
    {
        /// <summary>A data manager loaded as AltaLor loads it, from the sample files in dictionaries/.</summary>
        static DALNETRADataManager NewDataManager()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "dictionaries")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            dir = Path.Combine(dir, "dictionaries");

            var dm = new DALNETRADataManager();
            Assert.True(dm.init());
            dm.addAllowedProduct(DALNETRAProduct.kULValdavanProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULConciseProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULMedicalProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULRenmelixGeneralProduct);
            dm.addAllowedProduct(DALNETRAProduct.kULRenmelixManualProduct);
            foreach (string f in Directory.GetFiles(dir, "*.uld"))
            {
                dm.addDictionaryModule(f);
            }
            foreach (string f in Directory.GetFiles(dir, "*.ulc"))
            {
                dm.addStemmingModule(f);
            }
            dm.setTrialPeriod(10);
            dm.setPlatform((int)DALNETRAPlatform.kRalteTia);
            return dm;
        }

        [Fact]
        public void SampleVerbIsConjugatedAsThePageAsks()
        {
            var dm = NewDataManager();
            var fr = DALNETRALanguage.kULFrench;
            Assert.True(dm.isConjugationLanguageAvailable(fr));

            string[] matches = dm.getMatchingVerbs(fr, "parler", false, 20, true, true);
            Assert.Equal(new[] { "parler" }, matches);

            DALNETRAVerb verb;
            Assert.True(dm.getVerb(fr, matches[0], out verb));
            int[] tenses = dm.getTenses(fr, verb, false);
            Assert.Equal("Present", dm.getTenseName(fr, tenses[0]));
            int[] persons = dm.getPersons(fr, verb, tenses[0]);
            Assert.Equal(6, persons.Length);
            Assert.Equal("je\tparle", dm.getConjugationDisplayText(fr, verb, '\t', tenses[0], persons[0]));
        }

        [Fact]
        public void ResponderRaisesUserClickedInfinitive()
        {
            var responder = new ULConjugationToolJSResponder();
            UserClickedInfinitiveArgs received = null;
            responder.UserClickedInfinitive += (s, e) => received = e;

            responder.OnUserClickedInfinitive("parler");

            Assert.Equal("parler", received.Infinitive);
        }
    }
}

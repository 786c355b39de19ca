/*
 * Tests raltetia's key storage and language extensions. KeyManager is reached by reflection
 * through its assembly-qualified name and called as a public static method.
 */
using System;
using System.Linq;
using System.Reflection;
using DALNETRA;
using Microsoft.Win32;
using raltetia;
using Xunit;

namespace Suite.Tests
{
    public class RaltetiaTests
    {
        /// <summary>
        /// throwOnError is true, so a missing KeyManager fails as soon as the class initialises
        /// rather than as a null later.
        /// </summary>
        static readonly Type keyManager = Type.GetType("raltetia.KeyManager, raltetia", true);

        static object Call(string method, params object[] args)
        {
            return keyManager.GetMethod(method, BindingFlags.Static | BindingFlags.Public).Invoke(null, args);
        }

        [Fact]
        public void KeyManagerSavesReloadsAndMergesBothStoresWithoutDuplicates()
        {
            // The stored strings are read first and restored in finally, because the test writes
            // to the current user's registry.
            string[] before = (string[])Call("LoadKeyStrings");
            try
            {
                Assert.True((bool)Call("SaveKeyStrings", new object[] { new[] { "key-a", "key-b" } }));
                using (RegistryKey user = Registry.CurrentUser.CreateSubKey("SJBBB"))
                {
                    user.SetValue("2", "key-c");
                }
                string[] loaded = (string[])Call("LoadKeyStrings");
                // Sorting makes the check independent of merge order. key-c appearing once beside
                // key-a and key-b shows both stores merged.
                Assert.Equal(new[] { "key-a", "key-b", "key-c" }, loaded.OrderBy(s => s).ToArray());
            }
            finally
            {
                Call("SaveKeyStrings", new object[] { before });
            }
        }

        /// <summary>Every language the usage-examples and translation menus list has a display name and a culture name.</summary>
        [Fact]
        public void EveryLanguageTheWebToolsListHasANameAndACulture()
        {
            DALNETRALanguage[] listed = { DALNETRALanguage.kULEnglish, DALNETRALanguage.kULAmericanEnglish, DALNETRALanguage.kULBritishEnglish,
                DALNETRALanguage.kULSpanish, DALNETRALanguage.kULFrench, DALNETRALanguage.kULItalian, DALNETRALanguage.kULPortuguese,
                DALNETRALanguage.kULJapanese, DALNETRALanguage.kULKorean, DALNETRALanguage.kULRussian, DALNETRALanguage.kULGerman, DALNETRALanguage.kULDutch };
            foreach (DALNETRALanguage language in listed)
            {
                // Either method throws for a language it does not list, which fails the test just
                // as an empty result would.
                Assert.False(string.IsNullOrEmpty(language.GetDisplayableName()));
                Assert.False(string.IsNullOrEmpty(language.AsCultureInfoName()));
            }
        }
    }
}

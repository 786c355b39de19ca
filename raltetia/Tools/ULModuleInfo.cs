/*
 * Wraps one dictionary module, identified by a search language, a translation language and a
 * product number, and derives from it the display labels, icon path, licence state and store
 * product code the UI needs. The two static builders read the module list from AltaLor.DataManager
 * and create one instance per entry, optionally adding a copy with the languages swapped. The
 * licence properties and UseThisModule pass the same three values back to DataManager, except that
 * the unlock-code language is answered locally. Equality and hashing compare all three values, so
 * a reversed copy never equals the module it came from.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

using DALNETRA;

namespace raltetia.Tools
{
    [Serializable]
    public class ULModuleInfo
    {
        /// <summary>
        /// These three fields are assigned only in the constructors and have no setters, so an
        /// instance does not change after creation and its GetHashCode result stays stable.
        /// </summary>
        private DALNETRALanguage searchLanguage;
        private DALNETRALanguage translationLanguage;
        private uint product;

        /// <summary>
        /// Builds the selection list from getDictionaryList. A reversed copy is added only for a
        /// module that was itself kept, so an expired module contributes neither direction. For
        /// example, an unexpired reversible entry A→B with both flags true adds A→B and then B→A
        /// next to each other. The reversed copy's own expiry is not checked.
        /// </summary>
        public static ObservableCollection<ULModuleInfo> ModuleInfosForDisplay(bool includeReversedModules, bool includeExpiredModules)
        {
            ObservableCollection<ULModuleInfo> ret = new ObservableCollection<ULModuleInfo>();
            DALNETRAModuleType[] availableTypes = AltaLor.DataManager.getDictionaryList();
            ULModuleInfo info;
            ULModuleInfo other;
            foreach (DALNETRAModuleType module in availableTypes)
            {
                info = new ULModuleInfo(module.mFirstLanguage, module.mSecondLanguage, module.mProduct);
                // Short-circuiting means IsExpired, and its DataManager call, runs only when
                // expired modules are to be filtered out.
                if (includeExpiredModules || !info.IsExpired)
                {
                    ret.Add(info);
                    if (includeReversedModules && info.IsReversible)
                    {
                        other = info.CreateReversedModule();
                        ret.Add(other);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads getProductList instead and adds every entry as-is, with no expiry filter and no
        /// reversed copies. StoreProductCode scans this list to decide between upgrade and full
        /// codes.
        /// </summary>
        public static ObservableCollection<ULModuleInfo> ModuleInfosForRegistrationDisplay()
        {
            ObservableCollection<ULModuleInfo> ret = new ObservableCollection<ULModuleInfo>();
            DALNETRAModuleType[] availableTypes = AltaLor.DataManager.getProductList();
            ULModuleInfo info;
            foreach (DALNETRAModuleType module in availableTypes)
            {
                info = new ULModuleInfo(module.mFirstLanguage, module.mSecondLanguage, module.mProduct);
                ret.Add(info);
            }
            return ret;
        }

        public DALNETRALanguage SearchLanguage
        {
            get
            {
                return searchLanguage;
            }
        }

        public DALNETRALanguage TranslationLanguage
        {
            get
            {
                return translationLanguage;
            }
        }

        public UInt32 Product
        {
            get
            {
                return product;
            }
        }

        public string IconFilePath
        {
            get
            {
                // Icons are chosen by product group. Any product outside the three groups gets
                // null, so callers binding to this property must accept a missing path.
                if (Product == DALNETRAProduct.kULCEDLiteProduct || Product == DALNETRAProduct.kULCEDProduct || Product == DALNETRAProduct.kULCEDProProduct || Product == DALNETRAProduct.kULDranoroAdvancedProduct || Product == DALNETRAProduct.kULDranoroProduct || Product == DALNETRAProduct.kULCollinsProduct || Product == DALNETRAProduct.kULConciseProduct)
                {
                    return Path.Combine(AltaLor.SupportFilesDirectoryPath, @"ObneTro\ULDictionaryCollins.png");
                }
                else if (Product == DALNETRAProduct.kULValdavanProduct || Product == DALNETRAProduct.kULMedicalProduct)
                {
                    return Path.Combine(AltaLor.SupportFilesDirectoryPath, @"ObneTro\ULDictionaryUltralingua.png");
                }
                else if(Product == DALNETRAProduct.kULRenmelixGeneralProduct || Product == DALNETRAProduct.kULRenmelixManualProduct)
                {
                    return Path.Combine(AltaLor.SupportFilesDirectoryPath, @"ObneTro\VOX_tiny.png");
                }
                return null;
            }
        }

        public string DisplayText
        {
            get
            {
                StringBuilder text = new StringBuilder();
                // Three products build resource keys from the enum names plus a product suffix.
                // Every other product takes the generic branch, where a reversible module shows
                // the two language names instead.
                if (Product == DALNETRAProduct.kULConciseProduct)
                {
                    if (IsReversible)
                    {
                        // If no resource exists for the built key, GetString returns null and
                        // Append adds nothing, so the label is empty rather than an exception.
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString()+TranslationLanguage.ToString()+"CollinsPro", AltaLor.GetCurrentCulture()));
                    }
                    else if (SearchLanguage == TranslationLanguage)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString()+"CollinsProModuleSelectDictionary", AltaLor.GetCurrentCulture()));
                    }
                    else
                    {
                        // A module reaches this line when its translation language is kULSynonyms
                        // and differs from the search language. These named-product branches have
                        // no thesaurus case.
                        throw new Exception("Can't determine DisplayText for " + ToString());
                    }
                }
                else if(Product == DALNETRAProduct.kULRenmelixManualProduct)
                {
                    if (IsReversible)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString() + TranslationLanguage.ToString() + "LarousseManual", AltaLor.GetCurrentCulture()));
                    }
                    else if (SearchLanguage == TranslationLanguage)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString() + "LarousseManualModuleSelectDictionary", AltaLor.GetCurrentCulture()));
                    }
                    else
                    {
                        throw new Exception("Can't determine DisplayText for " + ToString());
                    }
                }
                else if (Product == DALNETRAProduct.kULRenmelixGeneralProduct)
                {
                    if (IsReversible)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString() + TranslationLanguage.ToString() + "LarousseGeneral", AltaLor.GetCurrentCulture()));
                    }
                    else if (SearchLanguage == TranslationLanguage)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString() + "LarousseGeneralModuleSelectDictionary", AltaLor.GetCurrentCulture()));
                    }
                    else
                    {
                        throw new Exception("Can't determine DisplayText for " + ToString());
                    }
                }
                else
                {
                    if (IsReversible)
                    {
                        // The names are written in the module's own direction, so A » B and its
                        // reversed copy B » A get different labels. NonDirectionalDisplayText
                        // gives them a shared one.
                        text.Append(SearchLanguage.GetDisplayableName());
                        text.Append(" » ");
                        text.Append(TranslationLanguage.GetDisplayableName());
                    }
                    else if (SearchLanguage == TranslationLanguage)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString()+"ModuleSelectDictionary", AltaLor.GetCurrentCulture()));
                    }
                    else if (TranslationLanguage == DALNETRALanguage.kULSynonyms)
                    {
                        text.Append(raltetia.Properties.Resources.ResourceManager.GetString(SearchLanguage.ToString() + "ModuleSelectThesaurus", AltaLor.GetCurrentCulture()));
                    }
                    else
                    {
                        throw new Exception("Can't determine DisplayText for " + ToString());
                    }
                    // This check sits after the three cases, so the medical suffix is added to the
                    // » label as well as to the dictionary and thesaurus labels.
                    if (Product == DALNETRAProduct.kULMedicalProduct)
                    {
                        text.Append(" (+" + raltetia.Properties.Resources.ModuleSelectMed + ")");
                    }
                }
                return text.ToString();
            }
        }

        public string SearchLanguageDisplayText
        {
            get
            {
                return searchLanguage.GetDisplayableName();
            }
        }

        public string TranslationLanguageDisplayText
        {
            get
            {
                return translationLanguage.GetDisplayableName();
            }
        }

        /// <summary>
        /// Gives a module and its reversed copy one label. Non-reversible modules fall back to
        /// DisplayText and can throw from there. Only kULConciseProduct gets a product prefix here.
        /// The named products that have their own resource keys in DisplayText get just the
        /// language pair.
        /// </summary>
        public string NonDirectionalDisplayText
        {
            get
            {
                if (IsReversible)
                {
                    StringBuilder text = new StringBuilder();
                    if (Product == DALNETRAProduct.kULConciseProduct)
                    {
                        text.Append("Collins Pro ");
                    }
                    // The languages go in enum order, so a module and its reversed copy agree.
                    bool inOrder = searchLanguage <= translationLanguage;
                    // Example: if the translation language has the lower enum value, inOrder is
                    // false, so the translation language's name is written first. The reversed
                    // copy has inOrder true and writes the same name first.
                    text.Append((inOrder ? searchLanguage : translationLanguage).GetDisplayableName());
                    text.Append("-");
                    text.Append((inOrder ? translationLanguage : searchLanguage).GetDisplayableName());
                    if (Product == DALNETRAProduct.kULMedicalProduct)
                    {
                        text.Append(" (" + raltetia.Properties.Resources.ModuleSelectMed + ")");
                    }
                    return text.ToString();
                }
                return DisplayText;
            }
        }

        /// <summary>
        /// Negative values are sentinels: -2 means registered and -1 means expired. Registration is
        /// checked first, so a module that is both registered and expired reports -2. An
        /// unlock-code module always reports -2.
        /// </summary>
        public Int32 DaysLeft
        {
            get
            {
                if (IsRegistered)
                {
                    return -2;
                }
                else if (IsExpired)
                {
                    return -1;
                }
                else
                {
                    // DataManager is asked only for modules that are neither registered nor
                    // expired. Its result is cast to int.
                    return (int)AltaLor.DataManager.daysLeft(SearchLanguage, TranslationLanguage, Product);
                }
            }
        }

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("ULModuleInfo: ");
            str.Append(searchLanguage.ToString());
            str.Append(", ");
            str.Append(translationLanguage.ToString());
            str.Append(", ");
            str.Append(product.ToString());
            return str.ToString();
        }

        /// <summary>
        /// Gives the enum default (zero) for both languages and kULDefaultProduct. Such an instance
        /// is reversible only if kULSynonyms is not the zero enum value.
        /// </summary>
        public ULModuleInfo()
        {
            searchLanguage = default(DALNETRALanguage);
            translationLanguage = default(DALNETRALanguage);
            product = DALNETRAProduct.kULDefaultProduct;
        }

        public ULModuleInfo(DALNETRALanguage searchLanguage, DALNETRALanguage translationLanguage, UInt32 product)
        {
            this.searchLanguage = searchLanguage;
            this.translationLanguage = translationLanguage;
            this.product = product;
        }

        /// <summary>
        /// A null copyMe throws NullReferenceException on the first property read.
        /// </summary>
        public ULModuleInfo(ULModuleInfo copyMe)
        {
            searchLanguage = copyMe.SearchLanguage;
            translationLanguage = copyMe.TranslationLanguage;
            product = copyMe.product;
        }

        /// <summary>
        /// Passes the local date to DataManager as separate year, month and day numbers, without a
        /// time of day.
        /// </summary>
        public void UseThisModule()
        {
            DateTime now = DateTime.Now;
            AltaLor.DataManager.useProduct(SearchLanguage, TranslationLanguage, Product, now.Year, now.Month, now.Day);
        }

        public bool IsExpired
        {
            get
            {
                // The unlock-code language on either side makes the module count as never expired,
                // and IsRegistered counts it as always registered, without asking DataManager.
                if (SearchLanguage == DALNETRALanguage.kULUnlockCodeLanguage || TranslationLanguage == DALNETRALanguage.kULUnlockCodeLanguage)
                {
                    return false;
                }
                else
                {
                    return AltaLor.DataManager.isExpired(SearchLanguage, TranslationLanguage, Product);
                }
            }
        }

        public bool IsRegistered
        {
            get
            {
                if (SearchLanguage == DALNETRALanguage.kULUnlockCodeLanguage || TranslationLanguage == DALNETRALanguage.kULUnlockCodeLanguage)
                {
                    return true;
                }
                else
                {
                    return AltaLor.DataManager.isRegistered(SearchLanguage, TranslationLanguage, Product);
                }
            }
        }

        /// <summary>
        /// Depends only on the two languages and never on the product or DataManager. Same-language
        /// dictionaries and thesauri are the only non-reversible cases.
        /// </summary>
        public bool IsReversible
        {
            get
            {
                if (searchLanguage == translationLanguage || translationLanguage == DALNETRALanguage.kULSynonyms)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Keeps the product. Reversing twice gives a module equal to the original under IsEqual.
        /// </summary>
        public ULModuleInfo CreateReversedModule()
        {
            return new ULModuleInfo(TranslationLanguage, SearchLanguage, product);
        }

        public string StoreProductCode()
        {
            Boolean atLeastOneModuleRegistered = false;
            // Calls IsRegistered, one DataManager query per module, until the first registered
            // module is found, so the cost grows with the registration list when nothing is
            // registered.
            foreach (ULModuleInfo module in ModuleInfosForRegistrationDisplay())
            {
                if (module.IsRegistered)
                {
                    atLeastOneModuleRegistered = true;
                    break;
                }
            }

            //Different product codes apply depending on whether any module is already registered
            if (Product == DALNETRAProduct.kULConciseProduct)
            {
                if (atLeastOneModuleRegistered)
                {
                    return AltaLor.CollinsUpgradeProductCodes[searchLanguage][translationLanguage];
                }
                else
                {
                    return AltaLor.CollinsFullProductCodes[searchLanguage][translationLanguage];
                }
            }
            else if (Product == DALNETRAProduct.kULValdavanProduct)
            {
                if (atLeastOneModuleRegistered)
                {
                    return AltaLor.ULUpgradeProductCodes[searchLanguage][translationLanguage];
                }
                else
                {
                    return AltaLor.ULFullProductCodes[searchLanguage][translationLanguage];
                }
            }
            else if (Product == DALNETRAProduct.kULMedicalProduct)
            {
                if (atLeastOneModuleRegistered)
                {
                    return AltaLor.ULMedUpgradeProductCodes[searchLanguage][translationLanguage];
                }
                else
                {
                    return AltaLor.ULMedFullProductCodes[searchLanguage][translationLanguage];
                }
            }
            else if (Product == DALNETRAProduct.kULRenmelixGeneralProduct)
            {
                if (atLeastOneModuleRegistered)
                {
                    return AltaLor.LarousseGeneralUpgradeProductCodes[searchLanguage][translationLanguage];
                }
                else
                {
                    return AltaLor.LarousseGeneralFullProductCodes[searchLanguage][translationLanguage];
                }
            }
            else if (Product == DALNETRAProduct.kULRenmelixManualProduct)
            {
                if (atLeastOneModuleRegistered)
                {
                    return AltaLor.LarousseManualUpgradeProductCodes[searchLanguage][translationLanguage];
                }
                else
                {
                    return AltaLor.LarousseManualFullProductCodes[searchLanguage][translationLanguage];
                }
            }
            else
            {
                throw new Exception("Product type not recognized in ULModuleInfo.StoreProductCode()");
            }
        }

        /// <summary>
        /// Handles the null cases before any field is read. Comparing through the object casts
        /// avoids calling the overloaded == from inside itself, which would recurse.
        /// </summary>
        private static bool IsEqual(ULModuleInfo one, ULModuleInfo two)
        {
            int numNulls = 0;
            if ((object)one == null) numNulls += 1;
            if ((object)two == null) numNulls += 1;
            switch(numNulls)
            {
                case 2:
                    return true;
                case 1:
                    return false;
                case 0:
                    // All three values must match, so two modules with the same languages but
                    // different products are distinct.
                    return one.searchLanguage == two.searchLanguage && one.translationLanguage == two.translationLanguage && one.product == two.product;
                default:
                    throw new Exception("Hit an impossible case when testing equality.");
            }
        }

        public static bool operator ==(ULModuleInfo one, ULModuleInfo two)
        {
            return IsEqual(one, two);
        }

        public static bool operator !=(ULModuleInfo one, ULModuleInfo two)
        {
            return !IsEqual(one, two);
        }

        public override bool Equals(object obj)
        {
            // A null obj fails the is test and returns false. A derived-class instance passes and
            // is compared on the three values alone.
            if (!(obj is ULModuleInfo))
                return false;
            return IsEqual(this, obj as ULModuleInfo);
        }

        public override int GetHashCode()
        {
            // The string includes all three values that IsEqual compares, so equal modules always
            // produce equal hashes, as dictionaries and hash sets require.
            return ToString().GetHashCode();
        }
    }
}

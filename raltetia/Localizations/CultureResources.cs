/*
 * Manages the interface language. It keeps a lazily built list of supported cultures and a cached
 * ObjectDataProvider found under the application resource key "LocResources". ChangeCulture sets
 * the Resources class's Culture only for a listed culture, then refreshes the provider so bindings
 * to it re-read the localized strings.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace raltetia.Localizations
{
    public class CultureResources
    {

        private static ObservableCollection<CultureInfo> supportedCultures = null;

        public static ObservableCollection<CultureInfo> SupportedCultures
        {
            get
            {
                // Built on first access with six neutral cultures; later calls return the same
                // collection.
                if (supportedCultures == null)
                {
                    supportedCultures = new ObservableCollection<CultureInfo>();
                    supportedCultures.Add(new CultureInfo("en"));
                    supportedCultures.Add(new CultureInfo("es"));
                    supportedCultures.Add(new CultureInfo("fr"));
                    supportedCultures.Add(new CultureInfo("it"));
                    supportedCultures.Add(new CultureInfo("de"));
                    supportedCultures.Add(new CultureInfo("pt"));                     
                }
                return supportedCultures;
            }
        }
       
        public static object GetResourceInstance()
        {
            return new raltetia.Properties.Resources();
        }

        private static ObjectDataProvider resourceProvider;

        public static ObjectDataProvider ResourceProvider
        {
            get
            {

                // When the key is missing, the getter returns null and leaves the field null, so
                // the lookup is tried again on the next access.
                if (resourceProvider == null)
                {
                    try
                    {
                        resourceProvider =
                        (ObjectDataProvider)Application.Current.FindResource("LocResources");
                    }
                    catch (ResourceReferenceKeyNotFoundException)
                    {                        
                        return null;
                    }
                }
                return resourceProvider;
            }
        }


        public static bool ChangeCulture(CultureInfo culture)
        {
            // CultureInfo equality compares culture names, so a new CultureInfo("fr") matches the
            // list, while a specific culture such as fr-FR does not and returns false.
            if (SupportedCultures.Contains(culture))
            {
                raltetia.Properties.Resources.Culture = culture;
                // Without a provider the culture still changes; only the binding refresh is
                // skipped.
                if (ResourceProvider != null)
                {
                    ResourceProvider.Refresh();
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

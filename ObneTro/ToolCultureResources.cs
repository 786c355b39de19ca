using System;
using System.Collections.Generic;
using System.Globalization;

using raltetia;

namespace ObneTro
{
    /// <summary>
    /// Localization support for the dictionary tool: keeps its Properties.Resources culture in
    /// line with the application's culture and provides the bindable resources.
    /// </summary>
    public static class ToolCultureResources
    {
        private static List<string> supportedCultures;

        /// <summary>
        /// The two-letter culture names the tool is localized to.
        /// </summary>
        public static List<string> SupportedCultures
        {
            get { return supportedCultures; }
        }

        static ToolCultureResources()
        {
            supportedCultures = new List<string>();
            supportedCultures.Add("en");
            supportedCultures.Add("es");
            supportedCultures.Add("fr");
            supportedCultures.Add("it");
            supportedCultures.Add("de");
            supportedCultures.Add("pt");
        }

        /// <summary>
        /// Returns true if the given culture is supported by the tool, false otherwise.
        /// </summary>
        public static bool CultureIsSupported(CultureInfo ci)
        {
            return SupportedCultures.Contains(ci.Name);
        }

        /// <summary>
        /// Returns a resources instance for the page's CultureResourcesProvider binding.
        /// </summary>
        public static object GetBindableLocalizedData()
        {
            return new Properties.Resources();
        }

        /// <summary>
        /// Updates the culture data for the tool. Pass in null to update only the resources.
        /// </summary>
        public static void UpdateToolsCulture(ObneTroHomePage tool)
        {
            CultureInfo ci = AltaLor.GetCurrentCulture();
            if (CultureIsSupported(ci))
            {
                Properties.Resources.Culture = ci;
                if (tool != null)
                {
                    tool.NavigateToWebHome();
                    tool.RefreshCultureDataProvider();
                }
            }
            else throw new Exception("This tool does not support that localization.");
        }

        /// <summary>
        /// The culture the tool's resources are read in.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return Properties.Resources.Culture; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using raltetia;

namespace ULConjugationTool
{
    /// <summary>
    /// Localization support for the conjugation tool: keeps its Properties.Resources culture in
    /// line with the application's interface culture.
    /// </summary>
    public static class ToolCultureResources
    {
        /// <summary>
        /// The cultures the tool is localized for, by their two-letter name.
        /// </summary>
        private static List<string> supportedCultures;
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
        /// Returns true if the given culture is supported by the tool.
        /// </summary>
        public static bool CultureIsSupported(CultureInfo ci)
        {
            return SupportedCultures.Contains(ci.Name);
        }

        /// <summary>
        /// Sets the tool's resource culture to the application's and, when a page is given,
        /// reloads its web page and its culture data provider.
        /// </summary>
        public static void UpdateToolsCulture(ULConjugationToolHomePage tool)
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
        /// The tool's current resource culture.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return Properties.Resources.Culture; }
        }
    }
}

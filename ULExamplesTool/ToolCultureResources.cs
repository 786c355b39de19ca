using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using DALNETRA;

namespace ULExamplesTool
{
    public static class ToolCultureResources
    {
        /// <summary>
        /// Culture names are matched exactly against CultureInfo.Name, so a regional culture such
        /// as "en-US" is not supported even though "en" is.
        /// </summary>
        static List<string> supportedCultures;

        public static List<string> SupportedCultures
        {
            get { return ToolCultureResources.supportedCultures; }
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

        public static bool CultureIsSupported(CultureInfo ci)
        {
            return SupportedCultures.Contains(ci.Name);
        }

        /// <summary>
        ///     This makes a copy of resources that can be passed as a property
        ///     and provide bindable strings to Tools for localization for specific tool
        /// </summary>
        /// <returns></returns>
        public static Object GetBindableLocalizedData()
        {
            return new Properties.Resources();
        }

        /// <summary>
        ///     Updates a Tool's culture in its Properties.Resources during runtime if the bindable
        ///     instance of this class was created before the change
        /// </summary>
        public static void UpdateToolsCulture(ULExamplesToolHomePage tool)
        {
            var ci = raltetia.AltaLor.GetCurrentCulture();

            // An unsupported interface culture throws before the tool page is touched, so the page
            // is neither renavigated nor rebound.
            if (CultureIsSupported(ci))
            {
                Properties.Resources.Culture = ci;
            }
            else
            {
                throw new Exception("This tool does not support that localization.");
            }
            
            // Null when the current main window content is not this tool's page; only the resource
            // culture changes then.
            if (tool != null)
            {
                // The web content is reloaded so it picks up the new culture before the bound
                // strings are refreshed.
                tool.NavigateToWebHome();

                tool.RefreshCultureDataProvider();
            }
        }

        public static CultureInfo CurrentCulture
        {
            get
            {
                return Properties.Resources.Culture;
            }
        }
    }
}

/*
 * Keeps the tool's localized resources in step with the host's interface culture. A fixed list of
 * neutral culture names decides which cultures are accepted. UpdateToolsCulture switches the
 * generated Resources class to the host's current culture. When it is given a page, it also
 * reloads that page's web home and refreshes its culture-bound data provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using raltetia;

namespace ULTranslateTool
{
    public static class ToolCultureResources
    {
        private static List<String> supportedCultures;
        public static List<String> SupportedCultures { get { return supportedCultures; } }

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
            // Matching is on CultureInfo.Name, so only neutral names such as "fr" pass, and a
            // specific culture such as "fr-FR" is rejected.
            return SupportedCultures.Contains(ci.Name);
        }

        public static object GetBindableLocalizedData()
        {
            return new ULTranslateTool.Properties.Resources();
        }

        public static void UpdateToolsCulture(ULTranslateToolHomePage tool)
        {
            CultureInfo newCulture = AltaLor.GetCurrentCulture();
            if (CultureIsSupported(newCulture))
            {
                ULTranslateTool.Properties.Resources.Culture = newCulture;
                if (tool != null)
                {
                    tool.NavigateToWebHome();
                    tool.RefreshCultureDataProvider();
                }
            }
            else
            {
                // Resources.Culture is assigned only in the supported branch, so an unsupported
                // culture leaves the previous culture in place before throwing.
                throw new Exception("This tool does not support that localization.");
            }
        }
        public static CultureInfo CurrentCulture { get { return ULTranslateTool.Properties.Resources.Culture; } }
    }
}

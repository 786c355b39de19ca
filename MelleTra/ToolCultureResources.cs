using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

using raltetia;

namespace MelleTra
{
    /// <summary>
    /// Class for managing and updating the current culture of the tool.
    /// </summary>
    public static class ToolCultureResources
    {
        static private List<string> supportedCultures;
        static public List<string> SupportedCultures
        {
            get { return ToolCultureResources.supportedCultures; }
        }

        /// <summary>
        /// This class fields static constructor.
        /// </summary>
        static ToolCultureResources()
        {
            // Matched exactly against CultureInfo.Name, so "en-US" is not accepted because "en" is
            // listed.
            supportedCultures = new List<string>();
            supportedCultures.Add("en");
            supportedCultures.Add("es");
            supportedCultures.Add("fr");
            supportedCultures.Add("it");
            supportedCultures.Add("de");
            supportedCultures.Add("pt");
        }

        /// <summary>
        /// The current culture is supported by this tool.
        /// </summary>
        /// <returns></returns>
        static public bool CultureIsSupported(CultureInfo ci)
        {
            // List.Contains uses ordinal, case-sensitive string equality.
            return ToolCultureResources.SupportedCultures.Contains(ci.Name);
        }

        /// <summary>
        /// Returns an instance of the localized resources for data binding.
        /// </summary>
        static public object GetBindableLocalizedData()
        {
            // The resource properties are static, so each new instance only serves as a binding
            // source.
            return new Properties.Resources();
        }

        /// <summary>
        /// Set the current culture to the one defined in the Core library and updates it in the main tool page.
        /// </summary>
        /// <param name="tool"></param>
        static public void UpdateToolsCulture(MelleTraHomePage tool)
        {
            // An unsupported culture throws and leaves the resource culture unchanged.
            CultureInfo ci = AltaLor.GetCurrentCulture();
            if (ToolCultureResources.CultureIsSupported(ci))
            {
                // This is a static field, so the change applies to every lookup made through
                // Resources.
                Properties.Resources.Culture = ci;

                //Page may not be loaded yet.
                if (tool != null)
                    tool.RefreshCultureDataProvider();
            }
            else
                throw new Exception("This tool does not support that localization.");
        }
        
        /// <summary>
        /// Same as above but for the detached window.
        /// </summary>
        /// <param name="tool"></param>
        static public void UpdateToolsCulture(FlashcardsDisplay tool)
        {
            // Unlike the page overload, tool must not be null here.
            CultureInfo ci = AltaLor.GetCurrentCulture();
            if (ToolCultureResources.CultureIsSupported(ci))
            {
                Properties.Resources.Culture = ci;

                //In window version, window is always loaded.
                tool.RefreshCultureDataProvider();
            }
            else
                throw new Exception("This tool does not support that localization.");
        }

        /// <summary>
        /// This is a convenience property to getting the current culture defined in the Core library.
        /// </summary>
        static public CultureInfo CurrentCulture
        {
            // Null until a supported culture has been set; lookups then fall back to the thread's
            // UI culture.
            get { return Properties.Resources.Culture; }
        }
    }
}

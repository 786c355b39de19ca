using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using raltetia;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace ULWordHuntTool {
    /// <summary>
    /// This is a static class that provides localization support for the Word Hunt Tool.
    /// It also provides and manages access to the generated Resources class (only used by a bindable property currently.)
    /// This class manages the localization with respect to the state of the application's current localization.
    /// </summary>
    public static class ToolCultureResources {
        
        /// <summary>
        /// Defines the list of supported cultures by their "two-letter ISO 639-1 language code" string (used by .NET to represent a culture).
        /// </summary>
        private static List<string> supportedCultures;
        public static List<string> SupportedCultures {
            get { return supportedCultures; }
        }

        /// <summary>
        /// This static class constructor defines all the combinations of languages that this tool
        /// is localized to support.
        /// </summary>
        static ToolCultureResources() {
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
        /// <param name="ci">The culture to check.</param>
        /// <returns>True if supported, false otherwise.</returns>
        public static bool CultureIsSupported(CultureInfo ci) {
            // Matches on the full culture name, so a region-specific culture such as "en-US" is
            // reported unsupported even though "en" is listed; only neutral two-letter cultures
            // pass.
            return SupportedCultures.Contains(ci.Name);
        }

        /// <summary>
        /// Returns an object representing the LocalizeData dynamic resource.
        /// </summary>
        /// <returns>The LocalizeData object - needed for binding.</returns>
        public static object GetBindableLocalizedData() {
            // Each call builds a new Resources instance; its members read the current
            // Properties.Resources.Culture, so binding to a fresh instance picks up a culture
            // change.
            return new Properties.Resources();
        }

        /// <summary>
        /// Updates the culture data for the tool.
        /// </summary>
        /// <param name="tool">The tool where data should be updated.  Pass in null to prevent
        /// the tool from being updated on update.</param>
        public static void UpdateToolsCulture(ULWordHuntToolHomePage tool) {
            // The tool follows the application's culture rather than holding its own, so this is
            // the single point where the two are brought back in line.
            CultureInfo ci = AltaLor.GetCurrentCulture();
            if (CultureIsSupported(ci)) {
                // Set before refreshing the tool so the page and the data provider both read
                // strings in the new culture.
                Properties.Resources.Culture = ci;
                if (tool != null) {
                    tool.NavigateToWebHome();           // Causes the tool to refresh the page
                    tool.RefreshCultureDataProvider();  // Causes the resource update
                }
            }
            else throw new Exception("This tool does not support that localization.");
        }

        /// <summary>
        /// Provided convenience.
        /// </summary>
        public static CultureInfo CurrentCulture {
            // Can differ from the application's culture until UpdateToolsCulture runs; replay
            // compares the two to decide whether to refresh.
            get { return Properties.Resources.Culture; }
        }

    }
}

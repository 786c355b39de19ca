/*
 * Object handed to the browser as ObjectForScripting; being COM-visible lets the page's script
 * call its public methods. Each method looks up the main window's current content and, when it is
 * not this tool's page, returns a default: "en" for the language or an empty string for the search
 * text.
 */
using System;

using System.Runtime.InteropServices;

using DALNETRA;
using raltetia;
using raltetia.Tools;

using System.Windows;
using System.Windows.Controls;

using System.Xml.XPath;
using System.Xml.Xsl;


namespace ULExamplesTool
{
    [ComVisible(true)]
    public class ULExamplesToolJSResponder:JSResponder
    {
        public ULExamplesToolJSResponder()
        {
        }

        public String GetSelectedLanguageDestinationIdentifier()
        {
            var homePage = Application.Current.MainWindow.Content as ULExamplesToolHomePage;
            if (homePage == null)
            {
                return "en";
            }

            var selectedLanguage = homePage.SelectedLanguage;
            // Converts the chooser's selected key into a culture name for the page's script.
            return selectedLanguage.AsCultureInfoName();
        }

        public string GetCurrentSearchText()
        {
            var homePage = Application.Current.MainWindow.Content as ULExamplesToolHomePage;
            if (homePage == null)
            {
                return "";
            }

            if (String.IsNullOrEmpty(homePage.SearchString))
            {
                return "";
            }

            return homePage.SearchString;
        }
    }
}

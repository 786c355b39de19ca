/*
 * Serves as the WebBrowser's scripting object for the page's script. Each method finds the home
 * page the main window currently shows. It returns the culture name of the selected dictionary's
 * search or translation language.
 */
using System.Windows;
using System.Runtime.InteropServices;

using raltetia;
using raltetia.Tools;

namespace ULTranslateTool
{
    [ComVisible(true)]  // For passing ourselves to the WebBrowser ActiveX control
    public class ULTranslateToolJSResponder : JSResponder
    {
        public ULTranslateToolJSResponder() : base()
        {
        }

        public string GetSelectedLanguageSourceIdentifier()
        {
            ULTranslateToolHomePage homePage = Application.Current.MainWindow.Content as ULTranslateToolHomePage;
            // Read at call time, so each answer follows the chooser's current selection.
            ULModuleInfo selectedModuleInfo = (ULModuleInfo)(homePage.languageChooser.SelectedItem);
            return selectedModuleInfo.SearchLanguage.AsCultureInfoName();
        }

        public string GetSelectedLanguageDestinationIdentifier()
        {
            ULTranslateToolHomePage homePage = Application.Current.MainWindow.Content as ULTranslateToolHomePage;
            ULModuleInfo selectedModuleInfo = (ULModuleInfo)(homePage.languageChooser.SelectedItem);
            return selectedModuleInfo.TranslationLanguage.AsCultureInfoName();
        }
    }
}

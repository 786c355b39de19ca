/*
 * Gives COM clients, such as script in a browser control, an object whose public methods they can
 * call through ComVisible. The methods report the OS version, the current UI culture name, the
 * assembly name and a fixed bundle identifier. Others open a checkout page in the external browser
 * or open the main window's license entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using System.Windows.Interop;

namespace raltetia.Tools
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class JSResponder
    {
        public JSResponder()
        {
        }

        public String operatingSystem()
        {
            OperatingSystem os = System.Environment.OSVersion;
            return os.ToString();
        }

        public String uiLanguage()
        {
            return AltaLor.GetCurrentCulture().Name;
        }

        public String appVersion()
        {
            AssemblyName currentAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            // AssemblyName.ToString gives the full display name, with Version, Culture and
            // PublicKeyToken, not just the version number.
            return currentAssemblyName.ToString();
        }

        public String appBundleIdentifier()
        {
            return "com.valdavan.Valdavan";
        }

        public void Buy(String productCode)
        {
            // productCode goes into the cart parameter as given, and the continue URL that follows
            // is already percent-encoded.
            StringBuilder sb = new StringBuilder("https://www.cleverbridge.com/YOUR_CLIENT_ID/?scope=checkout&cart=");
            sb.Append(productCode);
            sb.Append("&continueurl=http%3a%2f%2fwww.dictionary-shop.example%2fen%2f&cookie=true");
            AltaLor.LaunchExternalWebBrowser(sb.ToString());
        }

        public void EnterLicense()
        {
            // Calls the main window's menu handler directly, with this object as sender and null
            // event args, as if the menu item had been clicked.
            MainForm main = Application.Current.MainWindow as MainForm;
            main.enterRegKeyMenuItem_Click(this, null);
        }

    }
}

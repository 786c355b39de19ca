// Stand-in for the maker's update installer (ULUpdateInstaller.exe), a separate program that can't
// be had.
//
// raltetia's updater (Updater/UpdateDownloader.xaml.cs, LaunchUpdateInstaller) downloads the chosen
// files into %LOCALAPPDATA%\Valdavan7\updates, lists them there in update-names.xml
// (<Updates><Update><Name>...</Name><Installer>downloaded file's path</Installer></Update>...),
// starts this program from its own folder with the interface culture's name as the only argument
// and shuts down. This program, without a window:
//   - reads update-names.xml from that folder;
//   - copies each dictionary or stemmer (.uld, .ulc) into the dictionaries folder raltetia uses,
//     found by walking up from this exe's folder as AltaLor.SearchParentDirectoriesForDirectory does
//     (an existing file of the same name is replaced);
//   - runs each setup program (.exe) with "/SILENT /LANG=<culture>" and waits for it;
//   - then starts raltetia.exe from its own folder again and exits.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

namespace ULUpdateInstaller
{
    /// <summary>
    /// Installs the files raltetia's updater downloaded, then starts raltetia again.
    /// </summary>
    public static class Installer
    {
        /// <summary>
        /// Installs every file named in update-names.xml, then restarts raltetia.
        /// </summary>
        /// <param name="args">The interface culture's name, e.g. "en".</param>
        public static void Main(string[] args)
        {
            string culture = args.Length > 0 ? args[0] : "en";
            string executableDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // The same folder UpdateDownloader computes (AltaLor.ApplicationDataDirectory is "Valdavan7").
            string updatesDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            updatesDirectoryPath = Path.Combine(updatesDirectoryPath, "Valdavan7");
            updatesDirectoryPath = Path.Combine(updatesDirectoryPath, "updates");
            XmlDocument updateNames = new XmlDocument();
            updateNames.Load(Path.Combine(updatesDirectoryPath, "update-names.xml"));

            foreach (XmlNode installer in updateNames.SelectNodes("/Updates/Update/Installer"))
            {
                string installerPath = installer.InnerText;
                string extension = Path.GetExtension(installerPath).ToLowerInvariant();
                if (extension == ".uld" || extension == ".ulc")
                {
                    DirectoryInfo dictionaries = SearchParentDirectoriesForDirectory(executableDirectory, "dictionaries");
                    if (dictionaries == null)
                    {
                        throw new DirectoryNotFoundException("Can't find the dictionaries folder above " + executableDirectory);
                    }
                    File.Copy(installerPath, Path.Combine(dictionaries.FullName, Path.GetFileName(installerPath)), true);
                }
                else if (extension == ".exe")
                {
                    Process setup = Process.Start(installerPath, "/SILENT /LANG=" + culture);
                    setup.WaitForExit();
                }
            }

            Process.Start(Path.Combine(executableDirectory, "raltetia.exe"));
        }

        /// <summary>
        /// Returns the first folder named directoryName found in startDirectory or one of its
        /// ancestors, or null.
        /// </summary>
        private static DirectoryInfo SearchParentDirectoriesForDirectory(string startDirectory, string directoryName)
        {
            DirectoryInfo currentSearchPath = new DirectoryInfo(startDirectory);
            while (currentSearchPath != null && currentSearchPath.Exists)
            {
                DirectoryInfo[] matchedDirectories = currentSearchPath.GetDirectories(directoryName, SearchOption.TopDirectoryOnly);
                if (matchedDirectories.Length != 0)
                {
                    return matchedDirectories[0];
                }
                currentSearchPath = currentSearchPath.Parent;
            }
            return null;
        }
    }
}

/*
 * Keeps the application-wide state of the dictionary program in one static class. It builds the
 * DALNETRA data manager and loads dictionary and stemmer files into it, and it finds the
 * dictionaries, SupportFiles and Plugins folders by walking up from the entry assembly's folder.
 * The static constructor sets up the data manager and hooks AssemblyResolve, so plugin assemblies
 * are loaded from the Plugins folder. Save and Load keep key storage strings, user flags, window
 * geometry and per-tool states through KeyManager and AltaLorState, and Load then picks the first
 * tool to show from the launch arguments or the saved state. Navigation goes through
 * NavigateToToolsHomepage, whose MostRecentlyLoadedTool setter records the outgoing tool's state
 * in ToolsLastStates so it can be replayed later, and lazily filled nested tables map a language
 * pair to a product code string.
 */
namespace raltetia
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using DALNETRA;
    using raltetia.Localizations;
    using raltetia.Properties;
    using raltetia.Tools;
    using System.IO.IsolatedStorage;
    using Keys = System.Windows.Forms.Keys;

    /// <summary>
    /// All members are static and share the fields below, and the static constructor runs before
    /// any of them is first used.
    /// </summary>
    public static class AltaLor
    {
        /// <summary>
        /// The trial length in days, passed to setTrialPeriod both by InitializeDataManager and by
        /// ReLoadDataManager.
        /// </summary>
        private static int daysInFreeTrial = 10;

        /// <summary>
        /// A public field, not a property. Save writes it into AltaLorState, and Load overwrites it
        /// only when a saved state exists, so true is the value when there is no state file.
        /// </summary>
        public static bool runHotkeyAtStartup = true;
        
        /// <summary>
        /// This is the application data directory.  It does not have to be in any particular
        /// location, but it should be a place where the application has full access when the app
        /// runs in "trusted application" mode.  I'm choosing to put them off the userDataRoot path 
        /// To illustrate that they are not in the user's document or other typical directory where 
        /// the user would expect to find his documents.
        /// </summary>
        private static string applicationDataDirectory = "Valdavan7";

        /// <summary>
        /// Set by InitializeDataManager. Save, Load, LoadDictionaryData and ReLoadDataManager use
        /// this field directly instead of the DataManager getter, so they depend on the static
        /// constructor having assigned it already.
        /// </summary>
        private static DALNETRADataManager dataManager = null;
        /// <summary>
        /// Created along with the class and never replaced. SetCurrentCulture raises the
        /// interface-language event through it.
        /// </summary>
        private static ULEventCoordinator eventCoordinatior = new ULEventCoordinator();
        /// <summary>
        /// Changed only through the MostRecentlyLoadedTool setter, which saves the previous tool's
        /// state before replacing it.
        /// </summary>
        private static ULWPFToolAgent mostRecentlyLoadedTool = null;

        /// <summary>
        /// Handy dictionary for descriptions of currently running tools for a
        /// help/application info menu option.
        /// </summary>
        private static Dictionary<string, Version> toolVersions = new Dictionary<string, System.Version>();

        /// <summary>
        /// This dictionary is used to determine if dictionaries in the dictionary directory are
        /// out of step with their expected file size in the application.
        /// </summary>
        private static Dictionary<string, double> dictionarySizes = new Dictionary<string, double>();

        /// <summary>
        /// Each of these ten fields stays null until its public getter is first read, and the
        /// getters fill them in full/upgrade pairs. The outer key is the first language, the inner
        /// key is the second language, and the value is the product code string, so a lookup reads
        /// table[first][second].
        /// </summary>
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> collinsFullProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> collinsUpgradeProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ulFullProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ulUpgradeProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ulMedFullProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ulMedUpgradeProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> larousseGeneralFullProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> larousseGeneralUpgradeProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> larousseManualFullProductCodes = null;
        private static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> larousseManualUpgradeProductCodes = null;


        /// <summary>
        /// When a tool agent is replaced by another tool agent, this mapping of 
        /// Tool-Name-to-last-state is updated with the new information about that tool's state.  
        /// </summary>
        private static Dictionary<string, CustomContentState> ToolsLastStates = new Dictionary<string, CustomContentState>();

        /// <summary>
        /// Cached result of the first successful search for SupportFiles. Once it is set, later
        /// reads skip the walk up the folder tree.
        /// </summary>
        private static string supportFilesDirectoryPath = null;
        /// <summary>
        /// Cached result of the first successful search for Plugins. AppDomain_AssemblyResolve
        /// reads it through the PluginsDirectory property.
        /// </summary>
        private static DirectoryInfo pluginsDirectory = null;

        static AltaLor()
        {
            // This runs when AltaLor is first touched, so dictionary files are loaded
            // and the trial is set up before any other member is used. An exception here surfaces
            // as a TypeInitializationException.
            InitializeDataManager();
            // We're grabbing the current appdomain, which is the appdomain of the 
            // program, and subscribing to assembly resolve events for that appDomain
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler is attached only after InitializeDataManager has finished, so assemblies
            // needed while the data manager is being built do not go through it. From this point
            // on, any assembly load in this domain that the runtime cannot satisfy is offered to
            // AppDomain_AssemblyResolve.
            currentDomain.AssemblyResolve +=
               new ResolveEventHandler(AppDomain_AssemblyResolve);
        }

        private static System.Reflection.Assembly AppDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // We're looking for plugins.
            int indexOfComma = args.Name.IndexOf(',');
            // A name that contains no comma is used whole, so "Some.Tool" also becomes
            // "Some.Tool.dll".
            string justTheFilename = indexOfComma >= 0 ? args.Name.Substring(0, indexOfComma) : args.Name;
            justTheFilename += ".dll";

            DirectoryInfo probablyPluginsDirectory = PluginsDirectory;
            if (probablyPluginsDirectory == null)
            {
                return null;
            }

            // GetFiles treats the file name as a search pattern in that one folder and does not
            // search subfolders. When there is a match, the first one is loaded.
            FileInfo[] matchingFiles = probablyPluginsDirectory.GetFiles(justTheFilename);
            if (matchingFiles.Length == 0)
            {
                return null;
            }

            // LoadFrom loads the assembly from its full path. If that assembly needs further
            // assemblies the runtime cannot find, each of them raises AssemblyResolve again and
            // comes back through this handler.
            return Assembly.LoadFrom(matchingFiles[0].FullName);

        }  

        /// <summary>
        /// A property to make it easy for anybody else to reach the ULEventCoordinator object
        /// helps us have well-organized code.
        /// </summary>
        public static ULEventCoordinator EventCoordinatior
        {
            get { return eventCoordinatior; }
        }

        /// <summary>
        /// This is the application data directory.  It does not have to be in any particular
        /// location, but it should be a place where the application has full access when the app
        /// runs in "trusted application" mode.  I'm choosing to put them off the userDataRoot path 
        /// To illustrate that they are not in the user's document or other typical directory where 
        /// the user would expect to find his documents.
        /// </summary>
        public static string ApplicationDataDirectory
        {
            get { return applicationDataDirectory; }
        }

        /// <summary>
        /// The data manager; it is created on first use if it does not exist yet.
        /// </summary>
        public static DALNETRADataManager DataManager
        {
            get
            {
                // If the field is null, the whole setup in InitializeDataManager runs again,
                // including the legacy file move and the loading of every dictionary file.
                if (dataManager == null)
                {
                    InitializeDataManager();
                }
                return dataManager;
            }
        }

        /// <summary>
        /// Builds a new data manager. When init() returns true, it allows the five products, moves
        /// legacy user-addition files, and then loads the dictionaries folder before the
        /// user-additions folder. The move comes first so that those files are registered only from
        /// the user-additions folder; if the same file name were loaded from both folders,
        /// DictionarySizes.Add would throw. The trial period and platform are set whether or not
        /// init() succeeded.
        /// </summary>
        private static void InitializeDataManager()
        {
            dataManager = new DALNETRADataManager();
            if (dataManager != null)
            {
                if (dataManager.init() == true)
                {
                    dataManager.addAllowedProduct(DALNETRAProduct.kULValdavanProduct);
                    dataManager.addAllowedProduct(DALNETRAProduct.kULConciseProduct);
                    dataManager.addAllowedProduct(DALNETRAProduct.kULMedicalProduct);
                    dataManager.addAllowedProduct(DALNETRAProduct.kULRenmelixGeneralProduct);
                    dataManager.addAllowedProduct(DALNETRAProduct.kULRenmelixManualProduct);

                    // Take legacy user additions out of the dictionaries directory.
                    FixLegacyUserAdditionFiles(DictionaryDirectory, UserAdditionsDirectory);
                    // Both loads go through LoadDictionaryData, which wraps any failure.
                    // DictionaryDirectory itself throws when no dictionaries folder exists
                    // anywhere above the executable.
                    LoadDictionaryData(DictionaryDirectory);
                    LoadDictionaryData(UserAdditionsDirectory);
                }
            }

            // Set trial length to 10 days.
            dataManager.setTrialPeriod(daysInFreeTrial);
            // The platform enum is passed as its integer value because setPlatform takes an int.
            dataManager.setPlatform((int)DALNETRAPlatform.kRalteTia);
        }

        /// <summary>
        /// Finds user addition .uld files that are in the old (incorrect) user additions location
        /// and moves them to the new one.
        /// </summary>
        /// <param name="dictionaryPath"></param>
        /// <param name="userAdditionsPath"></param>
        internal static void FixLegacyUserAdditionFiles(string dictionaryPath, string userAdditionsPath)
        {
            // Only the top level of dictionaryPath is scanned, for names ending in
            // "-additions.uld", such as "x-additions.uld". The user-additions folder is created
            // after that scan, so it is created even when no file matches, but not when listing
            // the dictionary folder throws.
            try
            {
                DirectoryInfo dictionaryDirectory = new DirectoryInfo(dictionaryPath);

                FileInfo[] additionals = dictionaryDirectory.GetFiles("*-additions.uld");

                // Make sure the user additions folder exists
                if (!Directory.Exists(userAdditionsPath))
                {
                    Directory.CreateDirectory(userAdditionsPath);
                }

                // Move files
                foreach (FileInfo userAdditionsFile in additionals)
                {
                    // The file keeps its name when it moves, so "<dictionaries>\x-additions.uld"
                    // becomes "<user additions>\x-additions.uld".
                    string newFilePath = Path.Combine(userAdditionsPath, userAdditionsFile.Name);
                    try
                    {
                        // When the target already exists, the user-additions copy is the one that is
                        // loaded and written, so the legacy copy is removed instead of being loaded
                        // a second time.
                        if (File.Exists(newFilePath))
                            userAdditionsFile.Delete();
                        else
                            userAdditionsFile.MoveTo(newFilePath);
                    }
                    catch (Exception)
                    {
                        // A file that can't be moved or removed stays where it is.
                    }
                }
            }
            catch (Exception)
            {
                // General error catching; a missing dictionary folder is ignored.
            }
        }

        /// <summary>
        /// Registers each .uld file in the top level of dictionaryPath as a dictionary module and
        /// each .ulc file as a stemming module, and records each file's length in DictionarySizes
        /// under its bare file name. Because sizes are keyed by name only, a name that is already
        /// present makes Add throw. The call then fails with "Could not load data files.", and any
        /// files registered before that point stay in the data manager.
        /// </summary>
        internal static void LoadDictionaryData(string dictionaryPath)
        {
            try
            {
                DirectoryInfo systemDictionariesDirectory = new DirectoryInfo(dictionaryPath);

                FileInfo[] dictionaryFileInfos = systemDictionariesDirectory.GetFiles("*.uld");
                foreach (FileInfo dictionaryInfo in dictionaryFileInfos)
                {
                    // FileInfo.Length is a long and is stored here as a double, so a 1048576-byte
                    // file is recorded as 1048576.0.
                    DictionarySizes.Add(dictionaryInfo.Name, dictionaryInfo.Length);
                    // DirectoryName has no trailing separator, so one backslash is inserted. This
                    // gives the same full path that Path.Combine builds for the stemmers below.
                    dataManager.addDictionaryModule(
                        dictionaryInfo.DirectoryName + @"\" + dictionaryInfo.Name);
                }

                // Load Stemmers
                dictionaryFileInfos = systemDictionariesDirectory.GetFiles("*.ulc");
                foreach (FileInfo dictionaryInfo in dictionaryFileInfos)
                {
                    DictionarySizes.Add(dictionaryInfo.Name, dictionaryInfo.Length);
                    // The stemmer path is built with Path.Combine; its size was recorded in the
                    // same DictionarySizes map on the line above, under its bare file name.
                    string fullPath = Path.Combine(dictionaryInfo.DirectoryName, dictionaryInfo.Name);
                    dataManager.addStemmingModule(fullPath);
                }
            }
            catch (Exception e)
            {
                // The inner exception keeps the original cause, such as a missing folder, a file
                // that cannot be read, or a duplicate name.
                throw new Exception("Could not load data files.", e);
            }
        }

        /// <summary>
        /// Rebuilds the contents of the existing data manager without creating a new one. The key
        /// storage strings are read before clear() wipes them, and DictionarySizes is emptied so
        /// that the names recorded again do not collide with the old ones. The same products,
        /// folders, trial length and platform as at startup are then applied, and the keys are
        /// added back last. Legacy user-addition files are not moved here.
        /// </summary>
        internal static void ReLoadDataManager()
        {
            try
            {
                // This must come before clear(); the keys stay in this local array until the loop
                // at the end puts them back.
                string[] keyStorageStrings = dataManager.getKeyStorageStrings();
                dataManager.clear();
                DictionarySizes.Clear();

                dataManager.addAllowedProduct(DALNETRAProduct.kULValdavanProduct);
                dataManager.addAllowedProduct(DALNETRAProduct.kULConciseProduct);
                dataManager.addAllowedProduct(DALNETRAProduct.kULMedicalProduct);
                dataManager.addAllowedProduct(DALNETRAProduct.kULRenmelixGeneralProduct);
                dataManager.addAllowedProduct(DALNETRAProduct.kULRenmelixManualProduct);

                LoadDictionaryData(DictionaryDirectory);
                LoadDictionaryData(UserAdditionsDirectory);

                dataManager.setTrialPeriod(daysInFreeTrial);
                dataManager.setPlatform((int)DALNETRAPlatform.kRalteTia);

                // Re-add key strings
                foreach (string keyStorageString in keyStorageStrings)
                {
                    // Each saved string is handed back unchanged, in the order
                    // getKeyStorageStrings returned them.
                    dataManager.addKeyStorageString(keyStorageString);
                }
            }
            catch (Exception e)
            {
                // If any step above throws, the steps after it are skipped, including putting the
                // key strings back, and the cause is kept as the inner exception.
                throw new Exception("Could not reload datamanager.", e);
            }
        }

        /// <summary>
        /// We will search for a "dictionaries" directory in ancestors of the executing 
        /// assembly. This is convenient in the debug/diagnosis mode so that the program 
        /// can find its dictionaries without making changes in the code, while it is 
        /// still in development.
        /// </summary>
        public static string DictionaryDirectory
        {
            // Unlike the support and plugins paths, this one is not cached, so every read walks
            // the folder tree again; InitializeDataManager reads it twice. If no folder is found,
            // it throws instead of returning null.
            get
            {
                DirectoryInfo matchedDic = SearchParentDirectoriesForDirectory("dictionaries");
                if (null == matchedDic)
                {
                    throw new Exception("Can't find DictionaryDirectory.  For DEBUG mode it just needs to be a sibling of any directory above the executable in the directory tree.");
                }

                return matchedDic.FullName;
            }
        }

        /// <summary>
        /// This is the directory where user additions are kept, under the common application 
        /// data folder.
        /// </summary>
        public static string UserAdditionsDirectory
        {
            // Built fresh on each read from the machine-wide common application data folder,
            // giving <CommonApplicationData>\<ApplicationDataDirectory>\Dictionary-Additions. This
            // getter does not create the folder; FixLegacyUserAdditionFiles does.
            get
            {
                string dictionaryAdditionsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationDataDirectory);
                dictionaryAdditionsPath = Path.Combine(dictionaryAdditionsPath, "Dictionary-Additions");
                return dictionaryAdditionsPath;
            }
        }

        public static string SupportFilesDirectoryPath
        {
            get
            {
                // The search runs only while the field is null. A failed search throws and leaves
                // the field null, so the next read searches again.
                if (supportFilesDirectoryPath == null)
                {
                    DirectoryInfo matchedSup = SearchParentDirectoriesForDirectory("SupportFiles");
                    if (null == matchedSup)
                    {
                        throw new Exception("Can't find SupportFiles.  For DEBUG mode it just needs to be a sibling of any directory above the executable in the directory tree.");
                    }
                    supportFilesDirectoryPath = matchedSup.FullName;
                }
                return supportFilesDirectoryPath;
            }
        }

        /// <summary>
        /// Returns the plugins directory.  This is used for the AssemblyResolve event 
        /// of the current AppDomain, so that assemblies in the plugins directory of the 
        /// application can be found.
        /// </summary>
        public static DirectoryInfo PluginsDirectory
        {
            get
            {
                // Same caching rule as SupportFilesDirectoryPath: the search runs once it
                // succeeds, and when no Plugins folder exists the getter throws instead of
                // returning null.
                if (pluginsDirectory == null)
                {
                    DirectoryInfo matchedDirectory = SearchParentDirectoriesForDirectory("Plugins");
                    if (null == matchedDirectory)
                    {
                        throw new Exception("Can't find Plugins.  For DEBUG mode it just needs to be a sibling of any directory above the executable in the directory tree.");
                    }
                    pluginsDirectory = matchedDirectory;
                }
                return pluginsDirectory;
            }
        }

        /// <summary>
        /// Computes the path to the webpages directory, as appropriate to the culture of the 
        /// application.
        /// </summary>
        public static string WebHomeDirectoryPath
        {
            // Switches on the full culture name, so only the six neutral two-letter names match; a
            // specific culture such as "fr-FR" reaches the default branch and throws. For "de" the
            // result is <SupportFiles>\ToolWebResources\German.lproj\, ending with a separator.
            get
            {
                string directoryName = null;
                switch (GetCurrentCulture().Name)
                {
                    case "en":
                        directoryName = "English.lproj";
                        break;
                    case "fr":
                        directoryName = "French.lproj";
                        break;
                    case "de":
                        directoryName = "German.lproj";
                        break;
                    case "it":
                        directoryName = "Italian.lproj";
                        break;
                    case "pt":
                        directoryName = "Portuguese.lproj";
                        break;
                    case "es":
                        directoryName = "Spanish.lproj";
                        break;
                    default:
                        throw new Exception("No WebHomeDirectory for culture:" + GetCurrentCulture().Name);
                }

                string supportDir = SupportFilesDirectoryPath;
                // SupportFilesDirectoryPath is read only after the culture has been matched, so an
                // unknown culture throws before any folder search happens.
                return Path.Combine(supportDir, "ToolWebResources\\" + directoryName + "\\");

            }
        }

        public static string EnglishWebHomeDirectoryPath
        {
            get
            {
                // Uses the same layout as WebHomeDirectoryPath but always the English folder,
                // whatever the current culture, so it does not throw for cultures that have no
                // folder of their own.
                return Path.Combine(SupportFilesDirectoryPath, "ToolWebResources\\English.lproj\\");
            }
        }


        /// <summary>
        /// Searches the directory that houses the assembly, then the one above it, and so on, 
        /// up to the root drive.
        /// 
        /// This way we can use these relative references and have good directories for development
        /// with no changes in code.
        /// 
        /// NULL is returned if no such directory is found.
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public static DirectoryInfo SearchParentDirectoriesForDirectory(string directoryName)
        {
            // The search starts from the folder holding the entry assembly, so the result depends
            // on which executable started the process. GetEntryAssembly returns null when the
            // process was started from unmanaged code, and this line then throws.
            string touchingExecutablePath = Assembly.GetEntryAssembly().Location;
            touchingExecutablePath = System.IO.Path.GetDirectoryName(touchingExecutablePath);
            DirectoryInfo currentSearchPath = new DirectoryInfo(touchingExecutablePath);

            // Walk example: from ...\bin\Debug it checks ...\bin\Debug\<name>, then
            // ...\bin\<name>, then the next parent, and so on up to the drive root, whose Parent
            // is null and ends the loop. The first level that has a matching child wins, so a
            // nearer folder hides one with the same name higher up.
            while (currentSearchPath != null && currentSearchPath.Exists)
            {
                // Only the direct children of each level are checked. directoryName is used as a
                // search pattern, and matching is not case-sensitive on Windows file systems.
                DirectoryInfo[] matchedDirectories = currentSearchPath.GetDirectories(directoryName, SearchOption.TopDirectoryOnly);
                if (0 != matchedDirectories.Length)
                {
                    return matchedDirectories[0];
                }
                currentSearchPath = currentSearchPath.Parent;
            }
            return null;
        }

        /// <summary>
        /// returns a fileInfo object for the TortaRo.exe so the external world can know where TortaRo.exe is.
        /// </summary>
        /// <returns></returns>
        public static FileInfo GetHotkeyAssembly()
        {
            // Unlike the folder lookups, this one does not walk up the tree: TortaRo.exe must be
            // in the same folder as the entry assembly.
            string touchingExecutablePath = Assembly.GetEntryAssembly().Location;
            touchingExecutablePath = System.IO.Path.GetDirectoryName(touchingExecutablePath);

            DirectoryInfo current = new DirectoryInfo(touchingExecutablePath);
            FileInfo[] matchedHotkeyFiles = current.GetFiles("TortaRo.exe");
            // Exactly one TortaRo.exe is required next to the entry assembly. GetFiles cannot
            // return more than one for an exact name, so in practice this throws only when it is
            // missing.
            if (matchedHotkeyFiles.Length != 1) // (should be a one to one relationship)
            {
                throw new Exception("Looked for TortaRo.exe and found " + matchedHotkeyFiles.Length.ToString() + "files.");
            }
            return matchedHotkeyFiles[0];
        }

        /// <summary>
        /// Builds the HTML for the page shown when a module's trial has expired.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public static string HtmlForExpiredReminderPage(string moduleName, string productCode)
        {
            // Produces an HTML fragment, not a whole document: a heading, the localized message, a
            // buy link, a second heading and a link for entering a key. Both links run script that
            // calls Buy or EnterLicense on window.external, the object the hosting browser control
            // exposes to the page, so the links depend on that host object.
            StringBuilder htmlToPassBackToRenderer = new StringBuilder();

            htmlToPassBackToRenderer.Append("<h1>");
            htmlToPassBackToRenderer.Append(Resources.ExpiredPageHeader);
            htmlToPassBackToRenderer.Append("</h1>");
            htmlToPassBackToRenderer.Append("<p>");
            // string.Format replaces {0} in ExpiredPageMessage1 with moduleName. A resource string
            // with a higher placeholder such as {1} would make this throw FormatException.
            htmlToPassBackToRenderer.Append(string.Format(Resources.ExpiredPageMessage1, moduleName));
            htmlToPassBackToRenderer.Append("</p>");
            htmlToPassBackToRenderer.Append("<p><a href='javascript:window.external.Buy(\"");
            // productCode goes inside a double-quoted script string, which sits inside a
            // single-quoted href. For a code 123 the link becomes
            // href='javascript:window.external.Buy("123")'.
            htmlToPassBackToRenderer.Append(productCode);
            htmlToPassBackToRenderer.Append("\")'><img src='ULBuyNow.png' /></a></p>");
            htmlToPassBackToRenderer.Append("<h2>");
            htmlToPassBackToRenderer.Append(Resources.ExpiredPageAlreadyOwnQuestion);
            htmlToPassBackToRenderer.Append("</h2>");
            htmlToPassBackToRenderer.Append("<p><a href='javascript:window.external.EnterLicense()'>");
            htmlToPassBackToRenderer.Append(Resources.ExpiredPageEnterKey);
            htmlToPassBackToRenderer.Append("</a></p>");

            return htmlToPassBackToRenderer.ToString();

        }

        /// <summary>
        /// Launches a new browser window to display the URL passed in.
        /// </summary>
        /// <param name="url"></param>
        public static void LaunchExternalWebBrowser(string url)
        {
            try
            {
                // Process.Start(string) uses shell execution, so a URL opens in whatever handler
                // Windows has registered for its scheme.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                // A Win32Exception is ignored; any other failure falls back to Internet Explorer.
                if (ex.GetType().ToString() != "System.ComponentModel.Win32Exception")
                {
                    try
                    {
                        // The second attempt passes the URL as the command-line argument of a
                        // named browser executable. A failure there is swallowed as well, so this
                        // method never throws.
                        ProcessStartInfo sInfo = new ProcessStartInfo("IExplore.exe", url);
                        Process.Start(sInfo);
                        sInfo = null;
                    }
                    catch (Exception)
                    {
                        // All Browser Fails
                        // Nothing To Do - No Browser
                    }
                }
            }
        }

        /// <summary>
        /// Fire off a new email message to the Valdavan support email account.
        /// </summary>
        /// <param name="errorMsg"></param>
        public static void EmailSupport(string errorMsg)
        {
            // Compose The Email Message Body
            StringBuilder strBuilder = new StringBuilder("mailto:support@helpdesk.example?subject=Windows v.7 Support Request&body=");

            // Room For Support User Description
            strBuilder.Append("Please describe your support issue in detail:");
            // %0D%0A is the percent-encoded CR LF pair that a mailto body uses as a line break.
            // Four of them leave empty lines under the prompt for the user to fill in.
            for (int i = 0; i < 4; i++)
            {
                strBuilder.Append("%0D%0A");
            }

            // Divider
            strBuilder.Append("--------------------------");
            strBuilder.Append("%0D%0A");

            // Exception Error Message
            strBuilder.Append(errorMsg);
            strBuilder.Append("%0D%0A");

            // Add Program Version Info
            strBuilder.Append("Valdavan 7 for Windows v. ");
            // The version of the executing assembly, the one that contains AltaLor, in its
            // four-part form.
            strBuilder.Append(Assembly.GetExecutingAssembly().GetName().Version.ToString());
            strBuilder.Append("%0D%0A");

            // Tool versions
            strBuilder.Append("Installed Plugins:");
            strBuilder.Append("%0D%0A");

            // Lists the tools recorded in ToolVersions as "name: version", one per line. An empty
            // dictionary leaves only the heading.
            foreach (KeyValuePair<string, Version> keyValPair in AltaLor.ToolVersions)
            {
                strBuilder.Append(keyValPair.Key);
                strBuilder.Append(": ");
                strBuilder.Append(keyValPair.Value.ToString());
                strBuilder.Append("%0D%0A");
            }

            // Get a list of installed dictionaries.
            strBuilder.Append("Installed Dictionaries:");
            strBuilder.Append("%0D%0A");

            // Reading DataManager here runs InitializeDataManager first if the field is null.
            var dictionaryList = DataManager.getDictionaryList();
            foreach (DALNETRAModuleType perModuleInstalledData in dictionaryList)
            {
                // Each installed module is wrapped in a ULModuleInfo built from its two languages
                // and its product, which supplies the display text and DaysLeft used below.
                ULModuleInfo perModuleEquiv = new ULModuleInfo(perModuleInstalledData.mFirstLanguage, perModuleInstalledData.mSecondLanguage, perModuleInstalledData.mProduct);
                strBuilder.Append(perModuleEquiv.NonDirectionalDisplayText);
                strBuilder.Append(", ");

                // Registration / Time Information
                if (perModuleEquiv.DaysLeft == -2)
                {      // Registered
                    // DaysLeft uses -2 for registered and -1 for expired, as the branches show;
                    // any other value is treated as a day count, and only 1 gets the singular
                    // label. For example, 5 is formatted into DaysRemainingLabel as 5, and 0 also
                    // goes to the plural branch.
                    strBuilder.Append(Resources.RegisteredDictionaryLabel);
                }
                else if (perModuleEquiv.DaysLeft == -1)
                { // Expired
                    strBuilder.Append(Resources.ExpiredDictionaryLabel);
                }
                else if (perModuleEquiv.DaysLeft == 1)
                {    // 1 Day Left
                    strBuilder.Append(Resources.DayRemainingLabel);
                }
                else
                {   // X Days Left
                    strBuilder.Append(string.Format(Resources.DaysRemainingLabel, perModuleEquiv.DaysLeft));
                }
                strBuilder.Append("%0D%0A");
            }

            // OS Version Info
            strBuilder.Append("OS Version: ");
            // OperatingSystem.ToString gives the platform and version text. This is the last part
            // of the body and has no trailing line break.
            strBuilder.Append(Environment.OSVersion);


            // Launch New Email
            Process emailProcess = new Process();
            // The whole mailto URI is used as the file name. UseShellExecute = true makes Windows
            // pass it to the default mail program instead of trying to run it as an executable.
            emailProcess.StartInfo.FileName = strBuilder.ToString();
            emailProcess.StartInfo.UseShellExecute = true;
            emailProcess.StartInfo.RedirectStandardOutput = false;
            // Start throws, for example a Win32Exception, when no mailto handler is registered.
            // Unlike LaunchExternalWebBrowser, nothing here catches it, so the exception reaches
            // the caller.
            emailProcess.Start();
        }

        /// <summary>
        /// Updates the data managers renderer strings. 
        /// </summary>
        /// <param name="module">module involved in last search</param>
        public static void SetRendererStringsForSearchIn(ULModuleInfo module)
        {
            // Clears the old strings first so that none remain from the previous search language,
            // then sets the eight section labels in the culture of the module's search language.
            DALNETRA.DALNETRADataManager dm = DataManager;
            dm.clearRendererStrings();

            CultureInfo ci;
            try
            {
                // AsCultureInfoName maps the search language to a culture name. A name the runtime
                // does not know makes the CultureInfo constructor throw CultureNotFoundException,
                // and the catch falls back to English.
                string cultureString = DALNETRALanguageExtensions.AsCultureInfoName(module.SearchLanguage);
                ci = new CultureInfo(cultureString);
            }
            catch (Exception)
            {
                // if module search language culture info failed, use english.
                ci = new CultureInfo("en");
            }

            // GetString(name, culture) falls back through the culture's parent chain to the
            // neutral resources, so a language without its own translation still gets a label.
            var resourceManager = Resources.ResourceManager;

            dm.setRendererString(DALNETRARendererString.kXHTMLStringAlternateSpelling, resourceManager.GetString("kXHTMLStringAlternateSpelling", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringAntonyms, resourceManager.GetString("kXHTMLStringAntonyms", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringEmpty, resourceManager.GetString("kXHTMLStringEmpty", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringEtymology, resourceManager.GetString("kXHTMLStringEtymology", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringHomonyms, resourceManager.GetString("kXHTMLStringHomonyms", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringPhrases, resourceManager.GetString("kXHTMLStringPhrases", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringSynonyms, resourceManager.GetString("kXHTMLStringSynonyms", ci));
            dm.setRendererString(DALNETRARendererString.kXHTMLStringUsageNote, resourceManager.GetString("kXHTMLStringUsageNote", ci));
        }

        /// <summary>
        /// Fills this pair of full and upgrade tables together. English maps to each of ten
        /// languages, English itself included. Each of the nine other languages has its own inner
        /// table that maps back to English only, and most of these back-mappings repeat the code
        /// used in the English direction. Dictionary.Add throws on a repeated key, so each language
        /// pair may appear only once per inner table.
        /// </summary>
        private static void FillCollinsProductCodeDictionary()
        {
            AltaLor.collinsFullProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();
            AltaLor.collinsUpgradeProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();

            Dictionary<DALNETRALanguage, string> englishToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> englishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            // English
            englishToWhatever.Add(DALNETRALanguage.kULEnglish, "42836");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42837");

            // French
            englishToWhatever.Add(DALNETRALanguage.kULFrench, "42839");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "42838");

            // German
            englishToWhatever.Add(DALNETRALanguage.kULGerman, "42841");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULGerman, "42840");

            // Italian
            englishToWhatever.Add(DALNETRALanguage.kULItalian, "42843");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULItalian, "42842");

            // Spanish
            englishToWhatever.Add(DALNETRALanguage.kULSpanish, "42845");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "42846");

            // Chinese
            englishToWhatever.Add(DALNETRALanguage.kULChinese, "42847");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULChinese, "42847");

            // Russian
            englishToWhatever.Add(DALNETRALanguage.kULRussian, "42848");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULRussian, "42848");

            // Korean
            englishToWhatever.Add(DALNETRALanguage.kULKorean, "42849");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULKorean, "42849");

            // Japanese
            englishToWhatever.Add(DALNETRALanguage.kULJapanese, "42983");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULJapanese, "42983");

            // Portuguese
            englishToWhatever.Add(DALNETRALanguage.kULPortuguese, "46346");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULPortuguese, "46346");

            // The outer English key now points at the inner table with ten targets. Each of the
            // nine other outer keys below gets a one-entry table.
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULEnglish, englishToWhatever);
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULEnglish, englishToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> frenchToWhatever = new Dictionary<DALNETRALanguage, string>();
            frenchToWhatever.Add(DALNETRALanguage.kULEnglish, "42839");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULFrench, frenchToWhatever);

            Dictionary<DALNETRALanguage, string> frenchToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42838");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULFrench, frenchToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> germanToWhatever = new Dictionary<DALNETRALanguage, string>();
            germanToWhatever.Add(DALNETRALanguage.kULEnglish, "42841");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULGerman, germanToWhatever);

            Dictionary<DALNETRALanguage, string> germanToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            germanToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42840");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULGerman, germanToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> italianToWhatever = new Dictionary<DALNETRALanguage, string>();
            italianToWhatever.Add(DALNETRALanguage.kULEnglish, "42843");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULItalian, italianToWhatever);

            Dictionary<DALNETRALanguage, string> italianToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            italianToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42842");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULItalian, italianToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> spanishToWhatever = new Dictionary<DALNETRALanguage, string>();
            spanishToWhatever.Add(DALNETRALanguage.kULEnglish, "42845");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhatever);

            Dictionary<DALNETRALanguage, string> spanishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42844");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> chineseToWhatever = new Dictionary<DALNETRALanguage, string>();
            chineseToWhatever.Add(DALNETRALanguage.kULEnglish, "42847");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULChinese, chineseToWhatever);

            Dictionary<DALNETRALanguage, string> chineseToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            chineseToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42847");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULChinese, chineseToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> russianToWhatever = new Dictionary<DALNETRALanguage, string>();
            russianToWhatever.Add(DALNETRALanguage.kULEnglish, "42848");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULRussian, russianToWhatever);

            Dictionary<DALNETRALanguage, string> russianToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            russianToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42848");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULRussian, russianToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> koreanToWhatever = new Dictionary<DALNETRALanguage, string>();
            koreanToWhatever.Add(DALNETRALanguage.kULEnglish, "42849");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULKorean, koreanToWhatever);

            Dictionary<DALNETRALanguage, string> koreanToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            koreanToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42849");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULKorean, koreanToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> japaneseToWhatever = new Dictionary<DALNETRALanguage, string>();
            japaneseToWhatever.Add(DALNETRALanguage.kULEnglish, "42983");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULJapanese, japaneseToWhatever);

            Dictionary<DALNETRALanguage, string> japaneseToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            japaneseToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42983");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULJapanese, japaneseToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> portugueseToWhatever = new Dictionary<DALNETRALanguage, string>();
            portugueseToWhatever.Add(DALNETRALanguage.kULEnglish, "46346");
            AltaLor.collinsFullProductCodes.Add(DALNETRALanguage.kULPortuguese, portugueseToWhatever);

            Dictionary<DALNETRALanguage, string> portugueseToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            portugueseToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "46346");
            AltaLor.collinsUpgradeProductCodes.Add(DALNETRALanguage.kULPortuguese, portugueseToWhateverUpgrade);
        }

        /// <summary>
        /// Same layout as the tables above, with more pairs. Ten outer keys: English reaches ten
        /// targets, French six, Spanish four, German three, Italian, Portuguese and Universal two
        /// each, and Latin, Esperanto and Arabic one each, always English. Several pairs are
        /// entered from both sides with the same code, for example French to German and German to
        /// French.
        /// </summary>
        private static void FillValdavanProductCodeDictionary()
        {
            AltaLor.ulFullProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();
            AltaLor.ulUpgradeProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();

            Dictionary<DALNETRALanguage, string> englishToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> englishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            // English
            englishToWhatever.Add(DALNETRALanguage.kULEnglish, "43000");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42999");

            // French
            englishToWhatever.Add(DALNETRALanguage.kULFrench, "43010");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "43009");

            // German
            englishToWhatever.Add(DALNETRALanguage.kULGerman, "42990");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULGerman, "42989");

            // Italian
            englishToWhatever.Add(DALNETRALanguage.kULItalian, "42992");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULItalian, "42991");

            // Spanish
            englishToWhatever.Add(DALNETRALanguage.kULSpanish, "42998");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "42997");

            // Esperanto
            englishToWhatever.Add(DALNETRALanguage.kULEsperanto, "42986");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULEsperanto, "42985");

            // Latin
            englishToWhatever.Add(DALNETRALanguage.kULLatin, "42993");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULLatin, "42994");

            // Portuguese
            englishToWhatever.Add(DALNETRALanguage.kULPortuguese, "42996"); 
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULPortuguese, "42995");

            // Klingon/Universal
            englishToWhatever.Add(DALNETRALanguage.kULUniversal, "43000");
            // English-to-Universal uses the same codes as English-to-English, and further down
            // French-to-Universal repeats French-to-French.
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULUniversal, "42999");

            // Arabic
            englishToWhatever.Add(DALNETRALanguage.kULArabic, "42835");
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULArabic, "42835");

            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULEnglish, englishToWhatever);
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULEnglish, englishToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> frenchToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> frenchToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            frenchToWhatever.Add(DALNETRALanguage.kULEnglish, "43010");
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "43009");

            frenchToWhatever.Add(DALNETRALanguage.kULGerman, "43002");
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULGerman, "43001");

            frenchToWhatever.Add(DALNETRALanguage.kULItalian, "43004");
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULItalian, "43003");

            frenchToWhatever.Add(DALNETRALanguage.kULFrench, "43006");
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "43005");

            frenchToWhatever.Add(DALNETRALanguage.kULUniversal, "43006");
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULUniversal, "43005");

            frenchToWhatever.Add(DALNETRALanguage.kULSpanish, "43008");
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "43007");

            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULFrench, frenchToWhatever);
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULFrench, frenchToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> germanToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> germanToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            germanToWhatever.Add(DALNETRALanguage.kULEnglish, "42990");
            germanToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42989");

            germanToWhatever.Add(DALNETRALanguage.kULFrench, "43002");
            germanToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "43001");

            germanToWhatever.Add(DALNETRALanguage.kULSpanish, "43012");
            germanToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "43011");

            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULGerman, germanToWhatever);
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULGerman, germanToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> italianToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> italianToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            italianToWhatever.Add(DALNETRALanguage.kULEnglish, "42992");
            italianToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42991");

            italianToWhatever.Add(DALNETRALanguage.kULFrench, "43004");
            italianToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "43003");

            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULItalian, italianToWhatever);
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULItalian, italianToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> spanishToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> spanishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            spanishToWhatever.Add(DALNETRALanguage.kULEnglish, "42998");
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42997");

            spanishToWhatever.Add(DALNETRALanguage.kULFrench, "43008");
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "43007");

            spanishToWhatever.Add(DALNETRALanguage.kULGerman, "43012");
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULGerman, "43011");

            spanishToWhatever.Add(DALNETRALanguage.kULPortuguese, "43014");
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULPortuguese, "43013");

            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhatever);
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> portugueseToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> portugueseToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            portugueseToWhatever.Add(DALNETRALanguage.kULEnglish, "42996");
            portugueseToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42995");

            portugueseToWhatever.Add(DALNETRALanguage.kULSpanish, "43014");
            portugueseToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "43013");

            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULPortuguese, portugueseToWhatever);
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULPortuguese, portugueseToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> latinToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> latinToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            latinToWhatever.Add(DALNETRALanguage.kULEnglish, "42993");
            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULLatin, latinToWhatever);

            latinToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42994");
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULLatin, latinToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> esperantoToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> esperantoToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            esperantoToWhatever.Add(DALNETRALanguage.kULEnglish, "42986");
            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULEsperanto, esperantoToWhatever);

            esperantoToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42985");
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULEsperanto, esperantoToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> universalToWhatever = new Dictionary<DALNETRALanguage, string>();
            Dictionary<DALNETRALanguage, string> universalToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            universalToWhatever.Add(DALNETRALanguage.kULEnglish, "43000");
            universalToWhatever.Add(DALNETRALanguage.kULFrench, "43006");
            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULUniversal, universalToWhatever);

            universalToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42999");
            universalToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "43005");
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULUniversal, universalToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> arabicToWhatever = new Dictionary<DALNETRALanguage, string>();
            arabicToWhatever.Add(DALNETRALanguage.kULEnglish, "42835");
            AltaLor.ulFullProductCodes.Add(DALNETRALanguage.kULArabic, arabicToWhatever);

            Dictionary<DALNETRALanguage, string> arabicToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            arabicToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42835");
            AltaLor.ulUpgradeProductCodes.Add(DALNETRALanguage.kULArabic, arabicToWhateverUpgrade);
        }

        /// <summary>
        /// Only English and French appear: English-to-French and French-to-English share one full
        /// code and one upgrade code. Reading any other pair with the indexer finds no key and
        /// throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        private static void FillValdavanMedicalProductCodeDictionary()
        {
            AltaLor.ulMedFullProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();
            AltaLor.ulMedUpgradeProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();

            Dictionary<DALNETRALanguage, string> englishToWhatever = new Dictionary<DALNETRALanguage, string>();

            // English
            englishToWhatever.Add(DALNETRALanguage.kULFrench, "42988");  // French full med
            AltaLor.ulMedFullProductCodes.Add(DALNETRALanguage.kULEnglish, englishToWhatever);

            Dictionary<DALNETRALanguage, string> englishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();

            // English
            englishToWhateverUpgrade.Add(DALNETRALanguage.kULFrench, "42987");  // French upgrade med
            AltaLor.ulMedUpgradeProductCodes.Add(DALNETRALanguage.kULEnglish, englishToWhateverUpgrade);

            ////
            Dictionary<DALNETRALanguage, string> frenchToWhatever = new Dictionary<DALNETRALanguage, string>();
            frenchToWhatever.Add(DALNETRALanguage.kULEnglish, "42988"); // English full med
            AltaLor.ulMedFullProductCodes.Add(DALNETRALanguage.kULFrench, frenchToWhatever);

            ////
            Dictionary<DALNETRALanguage, string> frenchToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            frenchToWhateverUpgrade.Add(DALNETRALanguage.kULEnglish, "42987"); // English upgrade med
            AltaLor.ulMedUpgradeProductCodes.Add(DALNETRALanguage.kULFrench, frenchToWhateverUpgrade);
        }

        /// <summary>
        /// Holds a single Spanish-to-Spanish entry in each table, and the full and upgrade codes
        /// are the same string.
        /// </summary>
        private static void FillLarousseGeneralProductCodeDictionary()
        {
            AltaLor.larousseGeneralFullProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();
            AltaLor.larousseGeneralUpgradeProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();

            // Large
            Dictionary<DALNETRALanguage, string> spanishToWhatever = new Dictionary<DALNETRALanguage, string>();
            spanishToWhatever.Add(DALNETRALanguage.kULSpanish, "47705");
            AltaLor.larousseGeneralFullProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhatever);

            Dictionary<DALNETRALanguage, string> spanishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "47705");
            AltaLor.larousseGeneralUpgradeProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhateverUpgrade);
        }

        /// <summary>
        /// Same shape as the table pair above: one Spanish-to-Spanish entry, with the full and
        /// upgrade codes equal.
        /// </summary>
        private static void FillLarousseManualProductCodeDictionary()
        {
            AltaLor.larousseManualFullProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();
            AltaLor.larousseManualUpgradeProductCodes = new Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>>();

            // Large
            Dictionary<DALNETRALanguage, string> spanishToWhatever = new Dictionary<DALNETRALanguage, string>();
            spanishToWhatever.Add(DALNETRALanguage.kULSpanish, "47702");
            AltaLor.larousseManualFullProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhatever);

            Dictionary<DALNETRALanguage, string> spanishToWhateverUpgrade = new Dictionary<DALNETRALanguage, string>();
            spanishToWhateverUpgrade.Add(DALNETRALanguage.kULSpanish, "47702");
            AltaLor.larousseManualUpgradeProductCodes.Add(DALNETRALanguage.kULSpanish, spanishToWhateverUpgrade);
        }

        /// <summary>
        /// Lazy getter: the first read of either getter in a pair fills both tables. Every later
        /// read returns the same dictionary instance, so a change made through one reference is
        /// seen by every caller.
        /// </summary>
        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> CollinsFullProductCodes
        {
            get
            {
                if (AltaLor.collinsFullProductCodes == null)
                {
                    AltaLor.FillCollinsProductCodeDictionary();
                }
                return AltaLor.collinsFullProductCodes;
            }
        }

        /// <summary>
        /// Reading this getter first also fills the full table. If the full table was read earlier,
        /// this field is already set and nothing is rebuilt.
        /// </summary>
        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> CollinsUpgradeProductCodes
        {
            get
            {
                if (AltaLor.collinsUpgradeProductCodes == null)
                {
                    AltaLor.FillCollinsProductCodeDictionary();
                }
                return AltaLor.collinsUpgradeProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ULFullProductCodes
        {
            get
            {
                if (AltaLor.ulFullProductCodes == null)
                {
                    AltaLor.FillValdavanProductCodeDictionary();
                }
                return AltaLor.ulFullProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ULUpgradeProductCodes
        {
            get
            {
                if (AltaLor.ulUpgradeProductCodes == null)
                {
                    AltaLor.FillValdavanProductCodeDictionary();
                }
                return AltaLor.ulUpgradeProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ULMedFullProductCodes
        {
            get
            {
                if (AltaLor.ulMedFullProductCodes == null)
                {
                    AltaLor.FillValdavanMedicalProductCodeDictionary();
                }
                return AltaLor.ulMedFullProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> ULMedUpgradeProductCodes
        {
            get
            {
                if (AltaLor.ulMedUpgradeProductCodes == null)
                {
                    AltaLor.FillValdavanMedicalProductCodeDictionary();
                }
                return AltaLor.ulMedUpgradeProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> LarousseGeneralFullProductCodes
        {
            get
            {
                if (AltaLor.larousseGeneralFullProductCodes == null)
                {
                    AltaLor.FillLarousseGeneralProductCodeDictionary();
                }
                return AltaLor.larousseGeneralFullProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> LarousseGeneralUpgradeProductCodes
        {
            get
            {
                if (AltaLor.larousseGeneralUpgradeProductCodes == null)
                {
                    AltaLor.FillLarousseGeneralProductCodeDictionary();
                }
                return AltaLor.larousseGeneralUpgradeProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> LarousseManualFullProductCodes
        {
            get
            {
                if (AltaLor.larousseManualFullProductCodes == null)
                {
                    AltaLor.FillLarousseManualProductCodeDictionary();
                }
                return AltaLor.larousseManualFullProductCodes;
            }
        }

        public static Dictionary<DALNETRALanguage, Dictionary<DALNETRALanguage, string>> LarousseManualUpgradeProductCodes
        {
            get
            {
                if (AltaLor.larousseManualUpgradeProductCodes == null)
                {
                    AltaLor.FillLarousseManualProductCodeDictionary();
                }
                return AltaLor.larousseManualUpgradeProductCodes;
            }
        }

        public static System.Globalization.CultureInfo GetCurrentCulture()
        {
            // When no culture has been assigned to Resources, English is reported instead of the
            // thread's UI culture, so WebHomeDirectoryPath and Save both see "en" in that case.
            if (Resources.Culture != null)
            {
                return Resources.Culture;
            }
            else
            {
                // The culture information for english is the default in all of the translated
                // resources
                return new CultureInfo("en");
            }
        }

        /// <summary>
        /// A null culture is ignored. The event is raised only when ChangeCulture returns true, and
        /// when a culture is already set, an equal culture skips ChangeCulture altogether, so
        /// calling twice with "de" raises the event at most once.
        /// </summary>
        public static void SetCurrentCulture(CultureInfo ci)
        {
            if (ci != null)
            {
                if (Resources.Culture == null)
                {
                    // if the requested CI didn't change anything, don't take any 
                    // actions (I don't want to broadcasting anything unecessarily.)
                    if (CultureResources.ChangeCulture(ci))
                    {
                        // The sender argument is null because the class is static and has no
                        // instance to pass.
                        EventCoordinatior.OnInterfaceLanguageDidChange(null, ci);
                    }
                }
                else
                {
                    // Only change the culture when it differs from the current one.
                    if (!Resources.Culture.Equals(ci))
                    {
                        if (CultureResources.ChangeCulture(ci))
                        {
                            EventCoordinatior.OnInterfaceLanguageDidChange(null, ci);
                        }
                    }
                }
            }
        }



        public static ULWPFToolAgent MostRecentlyLoadedTool
        {
            get { return mostRecentlyLoadedTool;}
            // The snapshot is stored under the outgoing tool's runtime class name, so an agent of
            // class Foo is stored under "Foo". Setting the same agent again refreshes its entry,
            // and setting null stores the current tool's state and then clears the field.
            set
            {
                // When we are about to change the most recent tool to the new one, save the state of the previous tool
                if (mostRecentlyLoadedTool != null)
                {
                    ToolsLastStates[mostRecentlyLoadedTool.GetType().Name] = mostRecentlyLoadedTool.StateToReplayOnNextAppLaunch();
                }
                mostRecentlyLoadedTool = value;
            }
        }

        /// <summary>
        /// These three flags are set to false by Load, then taken from the saved state when one
        /// exists, and written back by Save.
        /// </summary>
        public static bool KlingonIsLastUsedDictionary { get; set; }
        public static bool KlingonIsLastUsedWordHuntDictionary { get; set; }
        public static bool KlingonIsLastUsedNumbersDictionary { get; set; }

        /// <summary>
        /// Load sets ToolboxOpenState, CheckForUpdatesAtLaunch and AutoCompleteFlashCards to true
        /// before the saved values are applied.
        /// </summary>
        public static bool ToolboxOpenState { get; set; }

        public static bool CheckForUpdatesAtLaunch { get; set; }

        public static bool AutoCompleteFlashCards { get; set; }
        
        /// <summary>
        /// Load sets F2 as the default before any saved value replaces it.
        /// </summary>
        public static Keys CurrentHotkeyPref { get; set; }

        /// <summary>
        /// Load sets this to false, and a saved state may set it to true.
        /// </summary>
        public static bool IsInBetaMode { get; set; }

        /// <summary>
        /// Handy dictionary for descriptions of currently running tools for a
        /// help/application info menu option.
        /// </summary>
        public static Dictionary<string, Version> ToolVersions
        {
            get { return toolVersions; }
            // The setter replaces the whole dictionary, so a reference obtained earlier no longer
            // points at the current one.
            set { toolVersions = value; }
        }

        /// <summary>
        /// This dictionary should be filled in while searching the data directory upon startup.  It is 
        /// used to determine if dictionaries in the dictionary directory are out of step with their expected
        /// file size in the application.
        /// </summary>
        public static Dictionary<string, double> DictionarySizes
        {
            // Keyed by bare file name, with the length in bytes stored as a double.
            // LoadDictionaryData adds to it and ReLoadDataManager clears it.
            get { return dictionarySizes; }
            set { dictionarySizes = value; }
        }

        public static void Save()
        {
            // When App.doNotSave is set, nothing is written at all, including the key storage
            // strings.
            if (((App)Application.Current).doNotSave)
            {
                return;
            }

            // Persist key strings
            string[] keyStorageStrings = dataManager.getKeyStorageStrings();
            // Key strings are saved through KeyManager, separately from AltaLorState and before
            // it, so they are written even if a later step of this method throws.
            KeyManager.SaveKeyStrings(keyStorageStrings);

            AltaLorState state = new AltaLorState();

            // The tool is stored by its runtime class name. Load later passes this name to
            // GetAgentWithName to find the agent again.
            if (MostRecentlyLoadedTool != null)
            {
                state.NameOfMostRecentlyUsedToolAgent = MostRecentlyLoadedTool.GetType().Name;
            }

            System.Console.WriteLine("Saving klingonislastuseddictionary state: " + KlingonIsLastUsedDictionary);
            state.KlingonIsLastUsedDictionary = KlingonIsLastUsedDictionary;
            state.KlingonIsLastUsedWordHuntDictionary = KlingonIsLastUsedWordHuntDictionary;
            state.KlingonIsLastUsedNumbersDictionary = KlingonIsLastUsedNumbersDictionary;
            state.ToolboxOpenState = ToolboxOpenState;
            state.CheckForUpdatesAtLaunch = CheckForUpdatesAtLaunch;
            state.AutoCompleteFlashCards = AutoCompleteFlashCards;

            if (MostRecentlyLoadedTool != null)
            {
                // The current tool's state is read fresh here instead of taken from
                // ToolsLastStates, so the saved snapshot is the latest one. It is also stored in
                // the per-tool map, so that both places hold the same state.
                CustomContentState mostRecentToolState = MostRecentlyLoadedTool.StateToReplayOnNextAppLaunch();
                state.StateOfMostRecentlyUsedTool = mostRecentToolState;
                ToolsLastStates[MostRecentlyLoadedTool.GetType().Name] = mostRecentToolState;
            }
            // Stores "en" when no culture has been assigned, because GetCurrentCulture reports
            // English in that case.
            state.InterfaceCultureName = AltaLor.GetCurrentCulture().Name;

            state.CurrentHotkeyPref = CurrentHotkeyPref;

            // Saves the per-tool state map, so tools that were replaced earlier in the session can
            // replay their states after a restart.
            state.ToolsLastStates = ToolsLastStates;
            state.RunHotkeyAtStartup = runHotkeyAtStartup;

            state.IsInBetaMode = IsInBetaMode;

            // Window position and size are read from the main window. If MainWindow is not a
            // MainForm, mf is null and reading Height throws NullReferenceException.
            MainForm mf = Application.Current.MainWindow as MainForm;
            state.windowHeight = mf.Height;
            state.windowLeft = mf.Left;
            state.windowTop = mf.Top;
            state.windowWidth = mf.Width;

            state.Save();
        }

        public static void Load()
        {
            // Order of operation:
            // Culture Info
            // Startup Search
            // Last Used Tool/State
            // Default tool at App startup

            // =====================
            // INITIALIZE DEFAULTS
            // =====================
            SetCurrentCulture(CultureInfo.GetCultureInfo("en"));
            // F2 is the hotkey used when there is no saved state; a saved value replaces it
            // further down.
            CurrentHotkeyPref = Keys.F2;


            // Restore keystrings to dataManager
            string[] keyStorageStrings = KeyManager.LoadKeyStrings();
            // Key storage strings are given back to the data manager before the state file is
            // read, whether or not AltaLorState.Load finds a file.
            foreach (string keyStorageString in keyStorageStrings)
            {
                dataManager.addKeyStorageString(keyStorageString);
            }

            // =====================
            // READ IN STATE FILE INFO
            // =====================
            AltaLorState state = AltaLorState.Load();

            // The main window and its toolbox must already exist. Without either one, Load throws
            // here, before any flag is reset.
            MainForm mf = Application.Current.MainWindow as MainForm;
            if (mf == null)
            {
                throw new Exception("Can't find main window.");
            }

            ULToolbox toolBox = mf.GetToolBox();
            if (toolBox == null)
            {
                throw new Exception("Can't find the toolbox.");
            }


            System.Console.WriteLine("loading app state: setting klingonislastuseddictionary to false");
            // The flags are reset to their defaults after the window checks and before the saved
            // values are applied, so a null state leaves exactly these defaults.
            KlingonIsLastUsedDictionary = false;
            KlingonIsLastUsedWordHuntDictionary = false;
            KlingonIsLastUsedNumbersDictionary = false;
            ToolboxOpenState = true;   // the toolbox starts open by default
            CheckForUpdatesAtLaunch = true;
            AutoCompleteFlashCards = true;
            IsInBetaMode = false;

            // =====================
            // RESTORE CULTURE INFO
            // If the state is there, then get the culture info 
            // =====================
            if (state != null)
            {
                try
                    {
                        // A stored culture name that GetCultureInfo does not know makes it throw
                        // CultureNotFoundException. That is only logged, and the English default
                        // set at the start stays in place.
                        if (state.InterfaceCultureName != null)
                         {
                            CultureInfo ci = CultureInfo.GetCultureInfo(state.InterfaceCultureName);
                            if (ci != null)
                            {
                                SetCurrentCulture(ci);
                            }
                        }
                    }
                 catch (Exception ie)
                {
                    Console.WriteLine("ERROR: tried to load culture info and failed." + ie.ToString());
                }
                KlingonIsLastUsedDictionary = state.KlingonIsLastUsedDictionary;
                System.Console.WriteLine("Just retrieved state klingonislastuseddictionary state: " + KlingonIsLastUsedDictionary);
                KlingonIsLastUsedWordHuntDictionary = state.KlingonIsLastUsedWordHuntDictionary;
                KlingonIsLastUsedNumbersDictionary = state.KlingonIsLastUsedNumbersDictionary;

                ToolboxOpenState = state.ToolboxOpenState;
                CheckForUpdatesAtLaunch = state.CheckForUpdatesAtLaunch;
                AutoCompleteFlashCards = state.AutoCompleteFlashCards;

                CurrentHotkeyPref = state.CurrentHotkeyPref;

                AltaLor.runHotkeyAtStartup = state.RunHotkeyAtStartup;

                // A null map in the state keeps the current ToolsLastStates, which may already
                // hold entries recorded since startup.
                if (state.ToolsLastStates != null)
                {
                    AltaLor.ToolsLastStates = state.ToolsLastStates;
                }

                IsInBetaMode = state.IsInBetaMode;
            }

            // This runs after the saved culture has been applied, so a two-letter launch argument
            // overrides it.
            CheckLaunchArgsForCultureAndApplyIt();

            // =====================
            // NAVIGATION / INIT GUI
            // =====================
            // If we're in startup search mode, do the hotkey search.
            string searchText;
            ULModuleInfo moduleInfo;
            // The hotkey search is checked first and takes priority over restoring the last used
            // tool.
            bool shouldDoHotkeySearch = AltaLor.CheckLaunchArgsForSearch(((App)Application.Current).LaunchArgs, out searchText, out moduleInfo);

            ULWPFToolAgent toolAgentToLoad = null;
            List<object> args = new List<object>();

            if (shouldDoHotkeySearch)
            {
                // trigger search
                toolAgentToLoad = toolBox.GetAgentWithName("ObneTroAgent");
                // The search tool receives the search text first and the module info second, the
                // same order CauseDictionaryLookup uses.
                args.Add(searchText);
                args.Add(moduleInfo);
            }
            else if (state != null && !String.IsNullOrEmpty(state.NameOfMostRecentlyUsedToolAgent))    // is there a most recently used tool?  if so restore it
            {
                // The saved tool state, when present, becomes the only argument for the restored
                // tool.
                toolAgentToLoad = toolBox.GetAgentWithName(state.NameOfMostRecentlyUsedToolAgent);
                if (null != state.StateOfMostRecentlyUsedTool)
                {
                    args.Add(state.StateOfMostRecentlyUsedTool);
                }
            }
            else
            {
                // This default tool is used when there is neither a launch search nor a saved tool
                // name.
                toolAgentToLoad = toolBox.GetAgentWithName("ObneTroAgent");
            }

            if (toolAgentToLoad != null)
            {
                MainForm mainForm = Application.Current.MainWindow as MainForm;
                // This overload is given args directly, so the cached ToolsLastStates entry is not
                // consulted. Any state saved in the file is already in args.
                AltaLor.NavigateToToolsHomepage(toolAgentToLoad, null, args);

                // Temporarily remove selection changed handler
                // Highlight tool selection in the toolbox.
                mainForm.toolboxListBox.SelectionChanged -= mainForm.toolboxListBox_SelectionChanged;
                // Because the handler is detached, setting SelectedItem here does not run
                // toolboxListBox_SelectionChanged; attaching it again right after restores the
                // normal handling of user selections.
                mainForm.toolboxListBox.SelectedItem = toolAgentToLoad;
                mainForm.toolboxListBox.SelectionChanged += mainForm.toolboxListBox_SelectionChanged;
            }
        }


        private static void CheckLaunchArgsForCultureAndApplyIt()
        {
            // Only a launch with exactly one argument of two characters, such as "fr", is treated
            // as a culture; any other count or length is ignored. A two-letter code the runtime
            // does not know leaves ci null, and nothing changes.
            string[] launchArgs = ((App)Application.Current).LaunchArgs;
            if (launchArgs != null)
            {
                if (launchArgs.Length == 1)
                {
                    if (launchArgs[0] != null)
                    {
                        if (launchArgs[0].Length == 2)
                        {
                            CultureInfo ci = null;
                            try
                            {
                                ci = CultureInfo.GetCultureInfo(launchArgs[0]);
                            }
                            catch (Exception)
                            {
                                // culture not found.
                            }
                            if (ci != null)
                            {
                                AltaLor.SetCurrentCulture(ci);
                            }
                        }
                    }
                }
            }
        }

        internal static bool CheckLaunchArgsForSearch(string[] launchArgs, out string searchText, out ULModuleInfo module)
        {
            // Both out values are set to null first, so the caller gets defined values on every
            // false return.
            searchText = null;
            module = null;

            if (launchArgs == null)
            {
                return false;
            }

            // The expected form is exactly five arguments: "hotkeySearch", the text, the first
            // language number, the second language number and the product number. For example
            // {"hotkeySearch", "maison", "2", "1", "5"} gives searchText "maison", the languages
            // (DALNETRALanguage)2 and (DALNETRALanguage)1, and product 5u.
            if (launchArgs.Length == 5)
            {
                // The comparison is case-sensitive, so "HotkeySearch" is not recognized, and the
                // method returns false.
                if (launchArgs[0] == "hotkeySearch")
                {
                    searchText = launchArgs[1];
                    // The integers are cast straight to DALNETRALanguage without range checks.
                    module = new ULModuleInfo((DALNETRALanguage)Convert.ToInt32(launchArgs[2]), (DALNETRALanguage)Convert.ToInt32(launchArgs[3]), Convert.ToUInt32(launchArgs[4]));
                    // Convert throws FormatException for non-numeric text and OverflowException
                    // for out-of-range text, such as "-1" for the product. Neither is caught here,
                    // so both reach the caller, which is Load.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the toolbox enumerator and returns the first agent whose runtime class name,
        /// without namespace, equals name. It returns null when the toolbox is missing or nothing
        /// matches.
        /// </summary>
        private static ULWPFToolAgent FindToolAgentByName(string name)
        {
            MainForm mf = Application.Current.MainWindow as MainForm;

            ULToolbox tb = mf.GetToolBox();
            if (tb == null)
            {
                return null;
            }
            IEnumerator<ULWPFToolAgent> tools = tb.GetEnumerator();
            while (tools.MoveNext())
            {
                if (tools.Current.GetType().Name == name)
                {
                    return tools.Current;
                }
            }
            return null;
        }

        /// <summary>
        /// Overload for a plain switch to a tool. A state recorded earlier for the agent's class is
        /// passed as the single argument; if there is none, the shared searchBox resource is
        /// emptied and the tool gets an empty argument list. The lookup happens before the
        /// three-argument overload sets MostRecentlyLoadedTool, so if agent is already the current
        /// tool, it receives the state saved when it was last replaced, not its present state.
        /// </summary>
        public static bool NavigateToToolsHomepage(ULWPFToolAgent agent, object navigationExtraData)
        {
            if (agent == null)
            {
                return false;
            }

            MainForm mainForm = Application.Current.MainWindow as MainForm;

            List<object> args = new List<object>();
            // Look for cached state and use it if we find it.
            string agentName = agent.GetType().Name;
            if (AltaLor.ToolsLastStates.ContainsKey(agentName))
            {
                args.Add(AltaLor.ToolsLastStates[agentName]);
            }
            else
            {
                // The search box is looked up as a resource of the main window. FindResource
                // throws if no resource has the key "searchBox".
                TextBox sb = mainForm.FindResource("searchBox") as TextBox;
                sb.Text = "";
            }

            return AltaLor.NavigateToToolsHomepage(agent, navigationExtraData, args);
        }

        /// <summary>
        /// Returns false only for a null agent. Setting MostRecentlyLoadedTool first records the
        /// outgoing tool's state in ToolsLastStates; then the agent builds its home page from args,
        /// and the main window shows it along with navigationExtraData.
        /// </summary>
        public static bool NavigateToToolsHomepage(ULWPFToolAgent agent, object navigationExtraData, List<object> args)
        {
            if (agent == null)
            {
                return false;
            }

            // The setter saves the previous tool's state while that tool is still the current one,
            // before the new home page replaces it.
            MostRecentlyLoadedTool = agent;

            MainForm mainForm = Application.Current.MainWindow as MainForm;
            mainForm.LoadToolHomepage(agent.GetHomePageWithArguments(args), navigationExtraData);
            return true;
        }

        /// <summary>
        /// Name-based overload: finds the agent by class name through FindToolAgentByName. An
        /// unknown name gives null, and the call returns false without navigating.
        /// </summary>
        public static bool NavigateToToolsHomepage(string agentName, object navigationExtraData, List<object> args)
        {
            ULWPFToolAgent agent = AltaLor.FindToolAgentByName(agentName);
            return AltaLor.NavigateToToolsHomepage(agent, navigationExtraData, args);
        }

        /// <summary>
        /// Brings the main window forward, then opens the search tool with the text and the module
        /// as its arguments, and asks the main form to sync the toolbox highlight. Because args are
        /// given directly, any cached state for that tool is bypassed, and the lookup starts from
        /// this search.
        /// </summary>
        public static void CauseDictionaryLookup(string searchText, ULModuleInfo moduleInfo)
        {
            // Make sure we are activated.
            if (!Application.Current.MainWindow.IsActive)
            {
                Application.Current.MainWindow.Activate();
            }
            List<object> dictArgs = new List<object>();
            dictArgs.Add(searchText);
            dictArgs.Add(moduleInfo);


            MainForm mainForm = Application.Current.MainWindow as MainForm;
            ULWPFToolAgent tool = mainForm.GetToolBox().GetAgentWithName("ObneTroAgent");
            AltaLor.NavigateToToolsHomepage(tool, null, dictArgs);
            mainForm.syncToolboxSelection();
        }

        /// <summary>
        /// Calls Activate only when the main window is not already active, the same check
        /// CauseDictionaryLookup makes.
        /// </summary>
        public static void ActivateMainWindow()
        {
            if (!Application.Current.MainWindow.IsActive)
            {
                Application.Current.MainWindow.Activate();
            }
        }
    }
}

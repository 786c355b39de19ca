/*
 * Holds the state of one update entry for the updater UI. It has descriptive strings and URLs,
 * plus flags for whether the entry is chosen for install, downloading, downloaded, installing or
 * installed. The seven-argument constructor marks the entry for install. The three-argument one
 * leaves it unselected and sets only the name, the URLs and the flags.
 */
using System;

namespace raltetia
{
    public class UpdateInfo
    {
        public string Name
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Both Size and DisplaySize are stored as plain strings, and nothing here parses or
        /// compares them.
        /// </summary>
        public string Size
        {
            get;
            set;
        }

        public string DisplaySize
        {
            get;
            set;
        }

        public string ReleaseNotesURL
        {
            get;
            set;
        }

        public string UpdateURL
        {
            get;
            set;
        }

        public bool Install
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public bool IsDownloaded
        {
            get;
            set;
        }

        public bool CurrentlyDownloading
        {
            get;
            set;
        }

        /// <summary>
        /// Not set by either constructor, so it is null until assigned.
        /// </summary>
        public string DownloadedInstallerPath
        {
            get;
            set;
        }

        public bool IsInstalled
        {
            get;
            set;
        }

        public bool CurrentlyInstalling
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the entry for install; IsInstalled and CurrentlyInstalling keep their default of
        /// false.
        /// </summary>
        public UpdateInfo(string name, string version, string size, string displaySize, string releaseNotesURL, string updateURL, string type)
        {
            this.Name = name;
            this.Version = version;
            this.Size = size;
            this.DisplaySize = displaySize;
            this.ReleaseNotesURL = releaseNotesURL;
            this.UpdateURL = updateURL;
            this.Install = true;
            this.Type = type;
            this.IsDownloaded = false;
            this.CurrentlyDownloading = false;
        }

        /// <summary>
        /// With this constructor Version, Size, DisplaySize and Type stay null, so code reading
        /// them has to allow for null.
        /// </summary>
        public UpdateInfo(string name, string updateURL, string releaseNotesUrl)
        {
            this.ReleaseNotesURL = releaseNotesUrl;
            this.Name = name;
            this.UpdateURL = updateURL;
            this.Install = false;
            this.IsDownloaded = false;
            this.CurrentlyDownloading = false;
            this.IsInstalled = false;
            this.CurrentlyInstalling = false;
        }
    }
}

/*
 * Shows the bundled HTML manual by pointing the window's frame at Manual\readme.html under the
 * support files directory.
 */
using System;
using System.IO;
using System.Windows;

namespace raltetia.Manual
{
	public partial class HelpWindow : Window
	{
		public HelpWindow()
		{
			this.InitializeComponent();
            String manualFile = AltaLor.SupportFilesDirectoryPath;
            manualFile = Path.Combine(manualFile, "Manual\\readme.html");
            frame.Source = new Uri(manualFile);	
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using Forms = System.Windows.Forms;
using raltetia.Tools;
using raltetia.IPC;
using raltetia.Manual;
using raltetia.Updater;
using Microsoft.Win32;

namespace raltetia
{
    /// <summary>
    /// This class is the heart of the program, it contains the frame, toolbox, and everything else
    /// that is persistent across tools. It owns the frame and displays all tools within its frame by
    /// navigating to the pages stored by the tools.
    /// </summary>
    public partial class MainForm : NavigationWindow
    {
        #region Fields

        /// <summary>
        /// Window message sent when desktop composition is turned on or off. WndProc uses it to
        /// reapply the glass frame, because the extension does not survive a composition change.
        /// </summary>
        private const int WM_DWMCOMPOSITIONCHANGED = 0x031E;
         
        //Column definitions for formatting of the content grid.
        private ColumnDefinition column1CloneForContentGrid;
        private ColumnDefinition column1ForContentGrid;

        //Objects populated and initialized in the xaml file
        public ListBox toolboxListBox;
        public ObjectDataProvider toolboxData;
        private Button toolboxButton;
        private Button toolboxClose;
        private Grid contentGrid;
        private Grid toolboxGrid;
        private Grid contents;
        private Grid navChrome;
        public MenuItem languageMenuItem;
        private MenuItem aboutMenuItem;
        private MenuItem userManualMenuItem;
        private MenuItem enterRegKeyMenuItem;
        private MenuItem ulProductsMenuItem;
        private MenuItem howToOrderMenuItem;
        private MenuItem checkForUpdatesMenuItem;
        private MenuItem alwaysOnTopMenuItem;
        private MenuItem preferencesMenuItem;
        private MenuItem downloadModulesMenuItem;
        private System.Windows.Shapes.Path navButtonOutline;
        public AboutDialog aboutDialog;
        public RegKeysDialog regKeysDialog;
        private System.Windows.Controls.Primitives.StatusBar statusBar;
        private Button statusBarHotkeyPref;

        //Whether or not this window is being used for post-launch autoupdating:
        public bool isCurrentlyAutoUpdating;

        #endregion

        #region Constructor and other on-launch code

        /// <summary>
        /// Finds the named parts of the window template and then adds event handling to them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call has to run first, or the template parts cannot be found. Each lookup
            // below gives null if the template lacks that part, so later code checks for null
            // before using a part.
            base.OnApplyTemplate();
            toolboxButton = this.Template.FindName("PART_toolboxButton", this) as Button;
            toolboxListBox = this.Template.FindName("PART_gridToolboxListBox", this) as ListBox;
            toolboxClose = this.Template.FindName("PART_toolboxClose", this) as Button;
            contentGrid = this.Template.FindName("PART_contentGrid", this) as Grid;
            // The part name is spelled differently from the field name. It has to match the name
            // in the template exactly, or toolboxGrid stays null.
            toolboxGrid = this.Template.FindName("PART_tooboxGrid", this) as Grid;
            contents = this.Template.FindName("PART_contents", this) as Grid;
            languageMenuItem = this.Template.FindName("PART_languageMenuItem", this) as MenuItem;
            navChrome = this.Template.FindName("PART_navChrome", this) as Grid;
            navButtonOutline = this.Template.FindName("PART_navButtonOutline", this) as System.Windows.Shapes.Path;
            aboutMenuItem = this.Template.FindName("PART_aboutMenuItem", this) as MenuItem;
            userManualMenuItem = this.Template.FindName("PART_userManualMenuItem", this) as MenuItem;
            enterRegKeyMenuItem = this.Template.FindName("PART_enterRegKeyMenuItem", this) as MenuItem;
            ulProductsMenuItem = this.Template.FindName("PART_valdavanProductsMenuItem", this) as MenuItem;
            howToOrderMenuItem = this.Template.FindName("PART_howToOrderMenuItem", this) as MenuItem;
            checkForUpdatesMenuItem = this.Template.FindName("PART_checkForUpdatesMenuItem", this) as MenuItem;
            alwaysOnTopMenuItem = this.Template.FindName("PART_alwaysOnTopMenuItem", this) as MenuItem;
            preferencesMenuItem = this.Template.FindName("PART_preferencesMenuItem", this) as MenuItem;
            downloadModulesMenuItem = this.Template.FindName("PART_downloadModulesMenuItem", this) as MenuItem;
            statusBar = this.Template.FindName("PART_statusBar", this) as System.Windows.Controls.Primitives.StatusBar;
            statusBarHotkeyPref = this.Template.FindName("PART_statusBarHotkey", this) as Button;
            // This is read from the window's own resources, not from the template, so it is
            // available even if a template part is missing.
            toolboxData = this.Resources["toolboxData"] as ObjectDataProvider;
            // Runs after every lookup, because it only wires up the parts that were found. Each
            // call adds the handlers and bindings again, so applying the template twice doubles
            // them.
            EnableEventHandling();
        }

        /// <summary>
        /// The main constructor method.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            // The clone joins the "column1" shared size group, so the toolbox column stays the
            // same width as other columns in that group. OpenToolbox and CloseToolbox insert and
            // remove this same instance.
            column1CloneForContentGrid = new ColumnDefinition();
            column1CloneForContentGrid.SharedSizeGroup = "column1";
            column1ForContentGrid = new ColumnDefinition();
            // Closing saves the application data and closes any update windows. Loaded does the
            // startup work that needs the template parts.
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Loaded += new RoutedEventHandler(MainForm_Loaded);

            // Set the window size if it's been saved to the data file
            // otherwise use the defaults from XAML
            AltaLorState appData = AltaLorState.Load();
            // A null result leaves the size and position set in XAML.
            if (appData != null)
            {
                // Zero counts as "not saved". So a window saved exactly at Left 0 or Top 0 falls
                // back to the XAML position.
                if (appData.windowHeight != 0) this.Height = appData.windowHeight;
                if (appData.windowLeft != 0) this.Left = appData.windowLeft;
                if (appData.windowTop != 0) this.Top = appData.windowTop;
                if (appData.windowWidth != 0) this.Width = appData.windowWidth;
            }

        }

        /// <summary>
        /// Provides native elements for the interface language menu item.
        /// </summary>
        private void PopulateInterfaceLanguageMenu()
        {
            // Called from Loaded. If the template has no language menu item, the menu is left
            // unfilled.
            if (languageMenuItem != null)
            {
                // Clearing first means repeated calls rebuild the list instead of adding duplicate
                // entries.
                languageMenuItem.Items.Clear();
                foreach (CultureInfo culture in Localizations.CultureResources.SupportedCultures)
                {
                    MenuItem newItem = new MenuItem();
                    newItem.IsCheckable = true;
                    newItem.Header = culture.NativeName;
                    // The handlers read the culture back from DataContext, so every item must
                    // carry a CultureInfo.
                    newItem.DataContext = culture;
                    // Only the item matching the current culture starts checked. The Checked
                    // handler is attached afterwards, so this does not fire a culture change.
                    if (culture.Equals(AltaLor.GetCurrentCulture()))
                    {
                        newItem.IsChecked = true;
                    }
                    newItem.Checked += InterfaceLangItem_Checked;
                    newItem.Unchecked += InterfaceLangItem_UnChecked;

                    languageMenuItem.Items.Add(newItem);
                }
            }
        }
        #region Glass Functions

        /// <summary>
        /// Hooks the window procedure and extends the glass frame once the window handle exists.
        /// </summary>
        /// <param name="e">Arguments.</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists only from here on, which is why the hook and glass setup
            // cannot go in the constructor.
            base.OnSourceInitialized(e);
            WindowInteropHelper helper = new WindowInteropHelper(this);
            IntPtr mainWindowHandle = helper.Handle;
            HwndSource mainWindowSrc = HwndSource.FromHwnd(mainWindowHandle);
            mainWindowSrc.AddHook(new HwndSourceHook(WndProc));

            // Major version 6 and above has the glass frame. On older systems this is skipped.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // Extends the glass 35 units into the top and 25 into the bottom. The same
                // thickness is used again in WndProc and should stay in step with it.
                GlassHelper.ExtendGlassFrame(this, new Thickness(0, 35, 0, 25));
            }
        }

        /// <summary>
        /// WndProc Function
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr result = IntPtr.Zero;
            // Messages at 0x8000 and above (the application-defined range), and message 0x0302, go
            // to the communication supervisor. Its return value becomes the result. These messages
            // are not marked handled, so default processing still runs.
            if ((msg >= CommunicationSupervisor.WM_APP) || (msg == CommunicationSupervisor.WM_PASTE))
            {
                result = CommunicationSupervisor.HandleWndProcMessage(msg, wParam, lParam);
            }
            else if ((msg == WM_DWMCOMPOSITIONCHANGED) &&
              (Environment.OSVersion.Version.Major >= 6))
            {
                // Composition changes reset the frame extension, so it is applied again here.
                // Marking the message handled stops further processing of it.
                GlassHelper.ExtendGlassFrame(this, new Thickness(0, 35, 0, 25));
                handled = true;
            }
            return result;
        }

        #endregion

        #endregion

        #region Event handling and other business logic

        /// <summary>
        /// Add event handling after the xaml file is done loading
        /// </summary>
        public void EnableEventHandling()
        {
            //Add event handling to our necessary controls
            if (toolboxListBox != null)
            {
                // Selection changes are what drive navigation. The handler is detached and
                // reattached elsewhere whenever the selection is changed in code.
                toolboxListBox.SelectionChanged += new SelectionChangedEventHandler(toolboxListBox_SelectionChanged);
            }

            if (toolboxButton != null)
            {
                toolboxButton.Click += new RoutedEventHandler(toolboxButton_Click);
            }
            if (toolboxClose != null)
            {
                toolboxClose.Click += new RoutedEventHandler(toolboxClose_Click);
            }


            // Aero Glass for Vista/7
            if (navChrome != null && Environment.OSVersion.Version.Major >= 6 && GlassHelper.DwmIsCompositionEnabled())
            {
                //Background that's set by default always draws under the glass, this corrects for that.
                navChrome.Background = Brushes.Transparent;
                // With a transparent background the chrome would not be hit-tested as the normal
                // title area, so dragging is added here.
                navChrome.MouseLeftButtonDown += new MouseButtonEventHandler(navChrome_MouseLeftButtonDown);
            }
            if (navButtonOutline != null && Environment.OSVersion.Version.Major >= 6 && GlassHelper.DwmIsCompositionEnabled())
            {
                //Background that's set by default always draws under the glass, this corrects for that.
                navButtonOutline.Fill = Brushes.Transparent;
            }
            if (statusBar != null && Environment.OSVersion.Version.Major >= 6 && GlassHelper.DwmIsCompositionEnabled())
            {
                //Background that's set by default always draws under the glass, this corrects for that.
                statusBar.Background = Brushes.Transparent;
            }
            if (aboutMenuItem != null)
            {
                aboutMenuItem.Click += new RoutedEventHandler(aboutMenuItem_Click);
            }
            if (userManualMenuItem != null)
            {
                userManualMenuItem.Click += new RoutedEventHandler(userManualMenuItem_Click);
            }
            if (enterRegKeyMenuItem != null)
            {
                enterRegKeyMenuItem.Click += new RoutedEventHandler(enterRegKeyMenuItem_Click);
            }
            if (ulProductsMenuItem != null)
            {
                ulProductsMenuItem.Click += new RoutedEventHandler(ulProductsMenuItem_Click);
            }
            if (howToOrderMenuItem != null)
            {
                howToOrderMenuItem.Click += new RoutedEventHandler(howToOrderMenuItem_Click);
            }
            if (checkForUpdatesMenuItem != null)
            {
                checkForUpdatesMenuItem.Click += new RoutedEventHandler(checkForUpdatesMenuItem_Click);
            }
            if (alwaysOnTopMenuItem != null)
            {
                alwaysOnTopMenuItem.Checked += new RoutedEventHandler(alwaysOnTopMenuItem_Checked);
                alwaysOnTopMenuItem.Unchecked += new RoutedEventHandler(alwaysOnTopMenuItem_Unchecked);
            }
            if (preferencesMenuItem != null)
            {
                preferencesMenuItem.Click += new RoutedEventHandler(preferencesMenuItem_Click);
            }
            if (downloadModulesMenuItem != null)
            {
                downloadModulesMenuItem.Click += new RoutedEventHandler(downloadModulesMenuItem_Click);
            }
            if (statusBarHotkeyPref != null)
            {
                // The hotkey indicator in the status bar opens the same preferences dialog as the
                // menu item.
                statusBarHotkeyPref.Click += new RoutedEventHandler(preferencesMenuItem_Click);
            }


            // ### Key bindings

            //For tool switching based on keyboard shortcuts:
            RoutedCommand changeToolCommand = new RoutedCommand();

            // Set key bindings:
            InputBinding changeToolCommandBinding1 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D1, ModifierKeys.Control));
            // Ctrl+1 to Ctrl+9 map to toolbox indexes 0 to 8. The parameter is boxed as an int,
            // and the handler casts it straight back to int.
            changeToolCommandBinding1.CommandParameter = 0;

            InputBinding changeToolCommandBinding2 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D2, ModifierKeys.Control));
            changeToolCommandBinding2.CommandParameter = 1;

            InputBinding changeToolCommandBinding3 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D3, ModifierKeys.Control));
            changeToolCommandBinding3.CommandParameter = 2;

            InputBinding changeToolCommandBinding4 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D4, ModifierKeys.Control));
            changeToolCommandBinding4.CommandParameter = 3;

            InputBinding changeToolCommandBinding5 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D5, ModifierKeys.Control));
            changeToolCommandBinding5.CommandParameter = 4;

            InputBinding changeToolCommandBinding6 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D6, ModifierKeys.Control));
            changeToolCommandBinding6.CommandParameter = 5;

            InputBinding changeToolCommandBinding7 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D7, ModifierKeys.Control));
            changeToolCommandBinding7.CommandParameter = 6;

            InputBinding changeToolCommandBinding8 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D8, ModifierKeys.Control));
            changeToolCommandBinding8.CommandParameter = 7;

            InputBinding changeToolCommandBinding9 = new InputBinding(changeToolCommand,
                                                            new KeyGesture(Key.D9, ModifierKeys.Control));
            changeToolCommandBinding9.CommandParameter = 8;


            // Connecting the Keybindings to Command Bindings:
            CommandBinding changeToolCommandBinding = new CommandBinding(changeToolCommand);
            // All nine gestures share one command and one handler, so the parameter is the only
            // thing that tells them apart.
            changeToolCommandBinding.Executed += new ExecutedRoutedEventHandler(this.changeToolCommandBinding_Executed);

            // Add the KeyBindings to the form
            this.InputBindings.Add(changeToolCommandBinding1);
            this.InputBindings.Add(changeToolCommandBinding2);
            this.InputBindings.Add(changeToolCommandBinding3);
            this.InputBindings.Add(changeToolCommandBinding4);
            this.InputBindings.Add(changeToolCommandBinding5);
            this.InputBindings.Add(changeToolCommandBinding6);
            this.InputBindings.Add(changeToolCommandBinding7);
            this.InputBindings.Add(changeToolCommandBinding8);
            this.InputBindings.Add(changeToolCommandBinding9);

            // Add the CommandBindings to the form
            this.CommandBindings.Add(changeToolCommandBinding);

            // Also add command binding for forwards and backwards navigation :
            CommandBinding browsebackCommandBinding = new CommandBinding(NavigationCommands.BrowseBack);
            browsebackCommandBinding.Executed += new ExecutedRoutedEventHandler(this.browsebackCommandBinding_Executed);
            // CanExecute follows the journal, so back and forward are disabled when there is
            // nowhere to go.
            browsebackCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(browsebackCommandBinding_CanExecute);

            CommandBinding browseForwardCommandBinding = new CommandBinding(NavigationCommands.BrowseForward);
            browseForwardCommandBinding.Executed += new ExecutedRoutedEventHandler(this.browseForwardCommandBinding_Executed);
            browseForwardCommandBinding.CanExecute += new CanExecuteRoutedEventHandler(browseForwardCommandBinding_CanExecute);

            this.CommandBindings.Add(browsebackCommandBinding);
            this.CommandBindings.Add(browseForwardCommandBinding);

            //For search box focusing also based on keyboard shortcuts
            RoutedCommand searchBoxFocusCommand = new RoutedCommand();
            // Ctrl+E focuses the search box.
            InputBinding searchBoxFocusCommandBinding = new InputBinding(searchBoxFocusCommand,
                                                            new KeyGesture(Key.E, ModifierKeys.Control));
            CommandBinding ctrlECommandBinding = new CommandBinding(searchBoxFocusCommand);
            ctrlECommandBinding.Executed += new ExecutedRoutedEventHandler(this.searchBoxFocusCommandBinding_Executed);

            this.InputBindings.Add(searchBoxFocusCommandBinding);
            this.CommandBindings.Add(ctrlECommandBinding);

            //For giving the user access to our secret beta dictionaries:
            RoutedCommand betaModeCommand = new RoutedCommand();
            InputBinding betaModeCommandBinding = new InputBinding(betaModeCommand,
                                                            new KeyGesture(Key.B, ModifierKeys.Control | ModifierKeys.Shift));
            CommandBinding cntrlShiftBCommandBinding = new CommandBinding(betaModeCommand);
            cntrlShiftBCommandBinding.Executed += new ExecutedRoutedEventHandler(this.betaModeCommandBinding_Executed);

            this.InputBindings.Add(betaModeCommandBinding);
            this.CommandBindings.Add(cntrlShiftBCommandBinding);



            // ### End key bindings

            this.KeyDown += new KeyEventHandler(this.MainForm_KeyDown);

        }



        #region Various Event Handlers

        private void betaModeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Toggle beta mode: NOTE that this does not yet update the display of the toolbox until the
            //dictionaries are loaded. HOWEVER, once the toolbox is refreshed the new tools will still
            //fail to load until the application is restarted.
            if (AltaLor.IsInBetaMode)
            {
                AltaLor.IsInBetaMode = false;
            }
            else
            {
                AltaLor.IsInBetaMode = true;
            }

            BetaModeDialog bmd = new BetaModeDialog();
            // ShowDialog blocks until the dialog closes, so the Activate call after it runs only
            // once the dialog has closed.
            bmd.ShowDialog();
            bmd.Activate();
        }

        private void searchBoxFocusCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The search box is looked up as a resource by key. If no resource has that key,
            // FindResource throws.
            TextBox searchBox = this.FindResource("searchBox") as TextBox;
            searchBox.Focus();
            searchBox.SelectAll();
        }

        private void browseForwardCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.GoForward();
            // Navigating through the journal changes the page without touching the toolbox, so the
            // selection is brought back in line afterwards.
            syncToolboxSelection();
        }

        private void browsebackCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.GoBack();
            syncToolboxSelection();
        }

        private void browseForwardCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanGoForward;
        }

        private void browsebackCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanGoBack;
        }

        /// <summary>
        /// Handles a click on the toolbox picking tool.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        public void toolboxListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items that tools added to the status bar are cleared before any tool switch.
            ClearToolStatusBarSection();
            // Keeps the list to one selection. The last loaded tool is dropped unless it is the
            // one being added. The handler is detached so that this removal does not re-enter it.
            if ( ! e.AddedItems.Contains(AltaLor.MostRecentlyLoadedTool ) )
            {
                toolboxListBox.SelectionChanged -= toolboxListBox_SelectionChanged;
                toolboxListBox.SelectedItems.Remove(AltaLor.MostRecentlyLoadedTool);
                toolboxListBox.SelectionChanged += toolboxListBox_SelectionChanged;
            }

            // Prevents tool from being unclickable after selecting a different tool and then 
            // opening the menu for keyboard-based tool picking
            if (e.RemovedItems.Contains(AltaLor.MostRecentlyLoadedTool))
            {
                // If the last loaded tool was deselected, it is selected again.
                toolboxListBox.SelectedItem = AltaLor.MostRecentlyLoadedTool;
            }

            // A null or non-tool value means there is nothing to navigate to.
            ULWPFToolAgent selectedTool = toolboxListBox.SelectedValue as ULWPFToolAgent;

            if (selectedTool != null)
            {
                // Passing null extra data leads to a plain Navigate in LoadToolHomepage.
                AltaLor.NavigateToToolsHomepage(selectedTool, null);
            }
        }

        /// <summary>
        /// Handles use of the keyboard for tool selection
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void changeToolCommandBinding_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Shortcuts beyond the number of tools are ignored. For example, Ctrl+7 with five
            // tools gives parameter 6, which is not less than 5, so nothing happens. The parameter
            // is never negative.
            if ((int)e.Parameter >= toolboxListBox.Items.Count)
            {
                return;
            }
            // MostRecentlyLoadedTool is set before the selection changes. That way the
            // SelectionChanged handler sees the new tool as the current one and does not remove
            // it.
            AltaLor.MostRecentlyLoadedTool = toolboxListBox.Items.GetItemAt((int)e.Parameter) as ULWPFToolAgent;
            toolboxListBox.SelectedIndex = (int)e.Parameter;
        }

        /// <summary>
        /// Handles clicks on the interface language menu item.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void InterfaceLangItem_Checked(object sender, RoutedEventArgs e)
        {
            // De-Check previous item
            CultureInfo old = AltaLor.GetCurrentCulture();
            // Every item's DataContext is a CultureInfo, set in PopulateInterfaceLanguageMenu.
            CultureInfo newcult = (sender as MenuItem).DataContext as CultureInfo;
            foreach (MenuItem menItem in languageMenuItem.Items)
            {
                // Only the item for the old culture is unchecked. The Unchecked handler is
                // detached for this, because it would otherwise check the item again, since it
                // still matches the current culture.
                if ((menItem.DataContext as CultureInfo).Equals(old))
                {
                    menItem.Unchecked -= InterfaceLangItem_UnChecked;
                    menItem.IsChecked = false;
                    menItem.Unchecked += InterfaceLangItem_UnChecked;
                    break;
                }
            }

            // Change Culture
            AltaLor.SetCurrentCulture(newcult);

            // Update the grid and toolbox
            {
                CollectionViewSource cvs = this.Resources["toolboxCVS"] as CollectionViewSource;
                // Refreshing the view re-evaluates the toolbox items under the new culture. The
                // hotkey label is rebuilt for the same reason.
                cvs.View.Refresh();

                SetStatusBarHotkeyPreference();

            }
        }


        /// <summary>
        /// Makes interface language menu item stay checked until a different menu item is
        /// manually checked.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void InterfaceLangItem_UnChecked(object sender, RoutedEventArgs e)
        {
            CultureInfo old = AltaLor.GetCurrentCulture();
            CultureInfo uncheckedCulture = (sender as MenuItem).DataContext as CultureInfo;

            // Unchecking the active language is undone, so exactly one item stays checked. The
            // Checked handler is detached so that rechecking does not reapply the culture.
            if (uncheckedCulture.Equals(old))
            {
                MenuItem checkedItem = sender as MenuItem;

                // check the menu item without triggering the check event
                checkedItem.Checked -= InterfaceLangItem_Checked;
                checkedItem.IsChecked = true;
                checkedItem.Checked += InterfaceLangItem_Checked;
            }
        }

        /// <summary>
        /// Handles a click on the top bar: allows window dragging
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void navChrome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove must be called while the left button is down, and this handler only runs
            // for that event.
            this.DragMove();
        }


        /// <summary>
        /// Handles a click on the dl module manager shortcut from the help menu
        /// Add: Updates DL Database.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void downloadModulesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Changed so that it uses UpdateChecker to check for custom new dic updates
            UpdateChecker updater = new UpdateChecker(false, true);
            // The arguments differ from the update check: false for the launch flag, true for
            // module downloads.
            updater.Show();
        }

        /// <summary>
        /// Handles a click on software preferences
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void preferencesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            PreferencesDialog pref = new PreferencesDialog();
            pref.Owner = this;
            // Shown modelessly with this window as its owner, so it stays above the main window
            // and closes with it.
            pref.Show();
        }


        /// <summary>
        /// Event handler for determining whether or not the user intends to alwaysOnTop
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        void alwaysOnTopMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }

        /// <summary>
        /// Event handler for determining whether or not the user intends to alwaysOnTop
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        void alwaysOnTopMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        /// <summary>
        /// KeyDown event handler
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                Console.WriteLine(Keyboard.FocusedElement);
            }
        }


        /// <summary>
        /// Handles a click on the only tools section menu item: check for UPDATEs button click
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void checkForUpdatesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // An open update notification takes priority over an update checker.
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == typeof(AutoUpdateNotification))
                {
                    // If the window is already open, simply bring it 
                    window.Activate();
                    return;
                }
                else if (window.GetType() == typeof(UpdateChecker) && isCurrentlyAutoUpdating == true)
                {
                    //&& it's the auto update checker (i.e. called at program launch)
                    window.Show();
                    window.Activate();
                    return;
                }
            }
            // Both flags are false here: this is not the launch check and not a module download.
            UpdateChecker updater = new UpdateChecker(false, false);
            updater.Show();

        }


        /// <summary>
        /// Uses LaunchExternalWebBrowser to open an external browser window for our "how to order"
        /// page based on the current language the user has selected.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void howToOrderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder("http://www.dictionary-vendor.example/");

            // Only Spanish, French and German have their own paths. Any other culture, including a
            // regional name such as "es-ES", falls back to "en/".
            if (Properties.Resources.Culture.Name == "es")
            {
                sb.Append("es/");
            }
            else if (Properties.Resources.Culture.Name == "fr")
            {
                sb.Append("fr/");
            }
            else if (Properties.Resources.Culture.Name == "de")
            {
                sb.Append("de/");
            }
            else
            {
                sb.Append("en/");
            }

            sb.Append("buy-windows-dictionary.htm");
            AltaLor.LaunchExternalWebBrowser(sb.ToString());
        }

        /// <summary>
        /// Uses LaunchExternalWebBrowser to open an external browser window for our
        /// other products page based on the current language the user has selected.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void ulProductsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same language path mapping as the ordering page, with the products index page
            // appended.
            StringBuilder sb = new StringBuilder("http://www.dictionary-vendor.example/");

            if (Properties.Resources.Culture.Name == "es")
            {
                sb.Append("es/");
            }
            else if (Properties.Resources.Culture.Name == "fr")
            {
                sb.Append("fr/");
            }
            else if (Properties.Resources.Culture.Name == "de")
            {
                sb.Append("de/");
            }
            else
            {
                sb.Append("en/");
            }

            sb.Append("index.htm");
            AltaLor.LaunchExternalWebBrowser(sb.ToString());
        }

        /// <summary>
        /// Handles a click on the EnterRegKey menu item:
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        public void enterRegKeyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates a new dialog and replaces the stored reference, so earlier
            // dialogs stay open.
            regKeysDialog = new RegKeysDialog();
            regKeysDialog.Owner = this;
            regKeysDialog.Show();
        }

        /// <summary>
        /// Handles a click in the about menu item
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void aboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            aboutDialog = new AboutDialog();
            aboutDialog.Owner = this;
            aboutDialog.Show();
        }

        /// <summary>
        /// Handles a click on the user manual menu item
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void userManualMenuItem_Click(object sender, RoutedEventArgs e)
        {
            HelpWindow helpWin = new HelpWindow();
            helpWin.Owner = this;
            helpWin.Show();
        }

        /// <summary>
        /// Loads the application data once the window is loaded, fills the interface
        /// language menu, restores the toolbox state and starts the update check at launch
        /// if the user asked for it.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void MainForm_Loaded(Object sender, RoutedEventArgs e)
        {
            // Data has to be loaded before the menu is filled and the toolbox state is read,
            // because both depend on it.
            AltaLor.Load();

            PopulateInterfaceLanguageMenu();

            // Restoring an open toolbox needs the template parts. This is why it happens in Loaded
            // and not in the constructor.
            if (toolboxButton != null && AltaLor.ToolboxOpenState)
            {
                toolboxButton.Visibility = Visibility.Hidden;
                OpenToolbox();
            }

            if (AltaLor.CheckForUpdatesAtLaunch)
            {
                isCurrentlyAutoUpdating = true;
                // The first argument is true for the launch check. The window is created with this
                // window as owner, but it is not shown here.
                UpdateChecker updater = new UpdateChecker(true, false);
                updater.Owner = this;
            }
            SetStatusBarHotkeyPreference();
        }

        /// <summary>
        /// Saves the state of the plugins
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Data is saved before the update windows are closed.
            AltaLor.Save();

            foreach (Window window in Application.Current.Windows)
            {
                // Both update window types are closed. Launch checkers that were never shown are
                // included, since they are also listed in the application's window list.
                if (window.GetType() == typeof(UpdateChecker) ||
                    window.GetType() == typeof(AutoUpdateNotification))
                {
                    window.Close();
                }
            }
        }


        /// <summary>
        /// Handles a click on the main button to open or close the toolbox
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        private void toolboxButton_Click(object sender, RoutedEventArgs e)
        {

            this.toolboxButton.Visibility = Visibility.Hidden;
            OpenToolbox();
            // The open state is persisted, so the next launch reopens the toolbox in Loaded.
            AltaLor.ToolboxOpenState = true;

        }

        /// <summary>
        /// Handles a click on the button to close the toolbox
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Arguments.</param>
        public void toolboxClose_Click(object sender, RoutedEventArgs e)
        {
            this.toolboxButton.Visibility = Visibility.Visible;
            CloseToolbox();
            AltaLor.ToolboxOpenState = false;
        }

        /// <summary>
        /// Synchronizes the toolbox current selection and the frame's visual content
        /// </summary>
        public void syncToolboxSelection()
        {
            // Compares by reference. The handler is detached so that a selection change made in
            // code does not navigate again.
            if (AltaLor.MostRecentlyLoadedTool != toolboxListBox.SelectedItem)
            {
                //it's a little ugly the way we change SelectedItem only because SelectedIndex won't stop 
                // bleeding over onto other toolboxItems for who knows why, but it works like this at least =\
                toolboxListBox.SelectionChanged -= toolboxListBox_SelectionChanged;
                toolboxListBox.SelectedItem = AltaLor.MostRecentlyLoadedTool;
                toolboxListBox.SelectionChanged += toolboxListBox_SelectionChanged;

            }
        }

        /// <summary>
        /// Updates the status of the hotkeyPreference visual indicator
        /// </summary>
        public void SetStatusBarHotkeyPreference() 
        { 
            TextBlock tb = new TextBlock();
            tb.TextDecorations = TextDecorations.Underline;

            // A stopped hotkey shows "None" regardless of the saved preference.
            if (!CommunicationSupervisor.HotKeyIsRunning())
            {
                tb.Text = Properties.Resources.HotKeyReminderLabel + (" " + Properties.Resources.NoneLabel);
            }
            else if (AltaLor.CurrentHotkeyPref == Forms.Keys.RButton)
            {
                tb.Text = Properties.Resources.HotKeyReminderLabel + (" " + Properties.Resources.HotkeyCtrlRClick);
            }
            else if (AltaLor.CurrentHotkeyPref == Forms.Keys.LButton)
            {
                tb.Text = Properties.Resources.HotKeyReminderLabel + (" " + Properties.Resources.HotkeyAltLClick);
            }
            else
            {
                tb.Text = Properties.Resources.HotKeyReminderLabel + (" " + AltaLor.CurrentHotkeyPref.ToString());
            }

            // Uses the status bar part without a null check, so it needs the template to have
            // supplied it.
            statusBarHotkeyPref.Content = tb;

        }


        #endregion
        #endregion

        #region Client Method Wrappers for the Main form

        /// <summary>
        /// Loads and then displays the homepage object provided.
        /// </summary>
        /// <param name="homepage">An object containing references to our tool.</param>
        /// <param name="navigationExtraData">Sets custom code in the page's LoadNavigationState, if given.</param>
        public void LoadToolHomepage(Page homepage, object navigationExtraData)
        {
            // Extra data is passed only when present. It reaches the page through the navigation
            // events.
            if (navigationExtraData != null)
                this.NavigationService.Navigate(homepage, navigationExtraData);
            else
                this.NavigationService.Navigate(homepage);

        }

        /// <summary>
        /// Shows the toolbox and reformats the contentGrid and contents to
        /// make room for it
        /// </summary>
        public void OpenToolbox()
        {
            toolboxGrid.Visibility = Visibility.Visible;
            // The columns are cleared and rebuilt, so opening an already open toolbox does not add
            // duplicates. The clone must go in at 0 and the content column at 1.
            contentGrid.ColumnDefinitions.Clear();
            contentGrid.ColumnDefinitions.Insert(0, this.column1CloneForContentGrid);
            contentGrid.ColumnDefinitions.Insert(1, this.column1ForContentGrid);
            // Contents move to column 1, next to the toolbox.
            Grid.SetColumn(this.contents, 1);
        }

        /// <summary>
        /// Hides the toolbox and removes its column from the content grid
        /// </summary>
        public void CloseToolbox()
        {
            toolboxGrid.Visibility = Visibility.Collapsed;
            // Only the clone is removed. With one column left, column index 1 on contents is
            // clamped to that column, so the content fills the grid.
            contentGrid.ColumnDefinitions.Remove(this.column1CloneForContentGrid);
        }

        #region Tool Information Methods

        /// <summary>
        /// Retrieves the ToolBox with all loaded dictionaries and their
        /// tool objects
        /// </summary>
        /// <returns>the toolBox</returns>
        public ULToolbox GetToolBox()
        {
            // Returns null if the provider has produced no data or data of another type.
            return (this.Resources["toolboxData"] as ObjectDataProvider).Data as ULToolbox;
        }

        /// <summary>
        /// Adds a new item to the status bar.
        /// </summary>
        /// <param name="item">a Statusbar</param>
        public void AddItemToStatusBar(System.Windows.Controls.Primitives.StatusBarItem item)
        {
            this.statusBar.Items.Add(item);
        }

        /// <summary>
        /// Clears the status bar of all tool-added items, keeping only its first item.
        /// </summary>
        public void ClearToolStatusBarSection()
        {
            // Works backwards from the end so the indexes stay valid. Item 0 is always kept, and a
            // bar with one item or none is left as it is.
            for (int i = this.statusBar.Items.Count - 1; i >= 1; i-- )
            {
                this.statusBar.Items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Reloads all tool into the toolbox as they were freshly loaded at startup.
        /// </summary>
        public void ReloadToolBox()
        {
            // Reloads the tools, then refreshes the provider so that bindings pick up the reloaded
            // toolbox.
            GetToolBox().LoadTools();
            (this.Resources["toolboxData"] as ObjectDataProvider).Refresh();
        }
        #endregion
        #endregion

    }
}

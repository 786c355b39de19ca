/*
 * Collects a registration key from the user and submits it with today's date to the data manager.
 * On success it refreshes the owning RegKeysDialog, announces the registration and closes. On
 * failure it stays open with a warning shown.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DALNETRA;


namespace raltetia
{
    /// <summary>
    /// Interaction logic for AddKeyDialog.xaml
    /// </summary>
    public partial class AddKeyDialog : Window
    {
        private RegKeysDialog parent;

        /// <summary>
        /// The parent is kept so that both buttons can hand focus back to it, and so that an
        /// accepted key can refresh its module list.
        /// </summary>
        public AddKeyDialog(RegKeysDialog parent)
        {
            this.parent = parent;

            InitializeComponent();

            enableEventHandling();

            key.Focus();
        }

        #region Event Handling
        private void enableEventHandling()
        {
            addRegKeyCancelButton.Click += new RoutedEventHandler(addRegKeyCancelButton_Click);
            addRegKeyButton.Click += new RoutedEventHandler(addRegKeyButton_Click);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(AddKeyDialog_MouseLeftButtonDown);
        }

        /// <summary>
        /// DragMove needs the left button to be held down, which is true inside this handler, so a
        /// press anywhere that no control handles drags the window.
        /// </summary>
        private void AddKeyDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void addRegKeyButton_Click(object sender, RoutedEventArgs e)
        {
            DALNETRADataManager manager = AltaLor.DataManager;
            DateTime date = DateTime.Now;
            DALNETRARegistrationInfo registrationInfo = new DALNETRARegistrationInfo();
            // The current date goes in as separate year, month and day values alongside the key
            // text. A false result leaves the dialog open for another try.
            bool successfulLogin = manager.submitRegistrationKey(key.Text, date.Year,
                date.Month, date.Day, registrationInfo);

            if (!successfulLogin)
            {
                validationWarning.Visibility = Visibility.Visible;
            }
            else
            {
                validationWarning.Visibility = Visibility.Collapsed;
                parent.setRegKeyModuleList();
                AltaLor.EventCoordinatior.OnProductWasRegistered(this);
                parent.Activate();
                this.Close();
            }
        }

        private void addRegKeyCancelButton_Click(object sender, RoutedEventArgs e)
        {
            validationWarning.Visibility = Visibility.Collapsed;
            parent.Activate();
            this.Close();
        }
        #endregion
    }
}

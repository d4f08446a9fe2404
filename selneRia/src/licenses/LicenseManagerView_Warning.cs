/*
 * A licensing prompt window that lets the user register, buy a licence or continue, with every
 * action going through the LicenseManager given to the constructor. The do-not-show check box
 * appears only when aIsCheckBoxShowed is true. IsDoNotShowMessageAgain is a plain flag the caller
 * can read after the window closes. The window can be dragged by its grid and closed with Escape.
 */
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;


namespace selneRia.classes.licenses
{
    /// <summary>
    /// Interaction logic for LicenseManagerView_Warning.xaml
    /// </summary>
    public partial class LicenseManagerView_Warning : Window
    {
        #region Constructors
        public LicenseManagerView_Warning(LicenseManager aLicenseManager, bool aIsCheckBoxShowed = false)
        {

            InitializeComponent();
            _LicenseManager = aLicenseManager;
            CheckBox_DisplayMessage.Visibility = (aIsCheckBoxShowed) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        #endregion

        LicenseManager _LicenseManager;


        bool _IsDoNotShowMessageAgain = false;

        /// <summary>
        /// The setter only stores the value and raises no change notification.
        /// </summary>
        public bool IsDoNotShowMessageAgain
        {
            get
            {
                return _IsDoNotShowMessageAgain;
            }
            set
            {
                _IsDoNotShowMessageAgain = value;

            }
        }

        /// <summary>
        /// This button closes the window and then opens the registration view, so unlike Continue
        /// it leads straight into registration.
        /// </summary>
        private void button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            _LicenseManager.ShowRegistrationView();
        }
        private void button_Register_Click(object sender, RoutedEventArgs e)
        {
            // Open the registration view

            _LicenseManager.ShowRegistrationView();
        }

        private void buttonBuyLicence_Click(object sender, RoutedEventArgs e)
        {

            _LicenseManager.OpenProductPurchaseUrl("en");
        }

        private void Button_Continue_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close();
            }

        }

        /// <summary>
        /// DragMove is called only while the left button is down, because WPF throws
        /// InvalidOperationException otherwise.
        /// </summary>
        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }

        }



    }
}

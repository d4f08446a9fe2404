/*
 * A user control whose registration and purchase links pass their requests to the LicenseManager
 * given at construction. Its hover handlers underline a Hyperlink while the pointer is over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace selneRia.classes.licenses
{
    /// <summary>
    /// Interaction logic for LicenseManagerView_MenuPanel.xaml
    /// </summary>
    public partial class LicenseManagerView_MenuPanel : UserControl
    {

        #region Constructors
        public LicenseManagerView_MenuPanel(LicenseManager aLicenseManager)
        {
            InitializeComponent();
            _LicenseManager = aLicenseManager;
        }
        #endregion

        LicenseManager _LicenseManager;

        #region Info

        /// <summary>
        /// The cast requires the sender to be a Hyperlink. Enter adds the underline and leave sets
        /// the decorations back to null.
        /// </summary>
        private void textBlock_Hyperlink_MouseEnter(object sender, System.EventArgs e)
        {
            Hyperlink aHyperlink = (Hyperlink)sender;
            aHyperlink.TextDecorations = TextDecorations.Underline;
        }
        private void textBlock_Hyperlink_MouseLeave(object sender, System.EventArgs e)
        {
            Hyperlink aHyperlink = (Hyperlink)sender;
            aHyperlink.TextDecorations = null;
        }

        private void textBlock_Registration_Click(object sender, RoutedEventArgs e)
        {
            _LicenseManager.ShowRegistrationView();
        }

        /// <summary>
        /// The purchase page is requested with the fixed language code "en".
        /// </summary>
        private void textBlockPurchase_Click(object sender, RoutedEventArgs e)
        {
            _LicenseManager.OpenProductPurchaseUrl("en");
        }
        #endregion

    }
}

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;

namespace selneRia.classes.licenses
{
    /// <summary>
    /// Interaction logic for LicenseManagerView_About.xaml
    /// </summary>
    public partial class LicenseManagerView_About : Window, INotifyPropertyChanged
    {

        #region Constructors
        /// <summary>
        /// Plain data entry for one licence list item; its properties raise no change notification.
        /// </summary>
        public class LicenceFile
        {
            public string Text { get; set; }
            public string Uri { get; set; }

        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null collections are replaced by empty ones, so EulaFiles and OtherLicenceFiles are
        /// never null afterwards and Refresh can read their Count without a check.
        /// </summary>
        public LicenseManagerView_About(LicenseManager aLicenseManager, ObservableCollection<LicenceFile> someEulaFiles = null, ObservableCollection<LicenceFile> someOtherLicenceFiles=null)
        {
            InitializeComponent();
            // PreviewKeyDown fires before child controls see the key, so Escape closes the window
            // wherever focus is.
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandleEsc);       
            _LicenseManager = aLicenseManager;

            if(someEulaFiles==null)
                someEulaFiles = new ObservableCollection<LicenceFile>();


            if (someOtherLicenceFiles == null)
                someOtherLicenceFiles= new ObservableCollection<LicenceFile>();

            EulaFiles = someEulaFiles;
            OtherLicenceFiles = someOtherLicenceFiles;

            // Each section is hidden when its list is empty. Visibility is set only here, so later
            // changes to a collection's count do not show or hide the panel.
            StackPanel_Eula.Visibility = (EulaFiles.Count==0) ? Visibility.Collapsed : Visibility.Visible;

            ItemsControl_Eula.ItemsSource = EulaFiles;

            StackPanel_OtherLicences.Visibility = (OtherLicenceFiles.Count == 0) ? Visibility.Collapsed : Visibility.Visible;

            // Binding source.
            ItemsControl_OtherLicences.ItemsSource = OtherLicenceFiles;

        }
        #endregion

        LicenseManager _LicenseManager;


        #region Info

        public void Refresh()
        {
            // Name
            textBlock_Name.Text = _LicenseManager.ProductInformation.Name;
            // Version
            textBlock_Version.Text = _LicenseManager.ProductInformation.Version;
            // Copyright
            textBlock_CopyrightUrl.Inlines.Clear();
            // Inlines are cleared first so repeated Refresh calls replace the company Run instead
            // of appending another.
            textBlock_CopyrightUrl.Inlines.Add(new Run(_LicenseManager.ProductInformation.Company));
            textBlock_CopyrightYear.Text = _LicenseManager.ProductInformation.CopyrightYear;
            textBlock_CopyrightStatement.Text = _LicenseManager.ProductInformation.CopyrightStatement;
            // Logo
            image_Logo.Source = _LicenseManager.GetBitmapImageLogoAbout();
            // Register
            textBlock_Activation.Text = (_LicenseManager.IsActive) ? "Activated" : "Not activated";

            // Refresh resets the view to the main grid, undoing any earlier switch to the licences
            // grid.
            Grid_Main.Visibility = System.Windows.Visibility.Visible;
            Grid_Licences.Visibility = System.Windows.Visibility.Collapsed;

            // The read-licences link shows only when a list holds more than one file. For example,
            // one EULA and one other licence give counts 1 and 1, so the link stays collapsed.
            if (EulaFiles.Count > 1 || OtherLicenceFiles.Count > 1)
                TextBlock_ReadLicences.Visibility = System.Windows.Visibility.Visible;
            else
                TextBlock_ReadLicences.Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// The hover handlers cast the sender to Hyperlink, so any other sender throws
        /// InvalidCastException.
        /// </summary>
        private void textBlock_CopyrightUrl_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink aHyperlink = (Hyperlink)sender;
            aHyperlink.TextDecorations = TextDecorations.Underline;
        }
        private void textBlock_CopyrightUrl_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink aHyperlink = (Hyperlink)sender;
            aHyperlink.TextDecorations = null;
        }



        private void button_Register_Click(object sender, RoutedEventArgs e)
        {
            _LicenseManager.ShowRegistrationView();
        }

        private void button_Purchase_Click(object sender, RoutedEventArgs e)
        {
            _LicenseManager.OpenProductPurchaseUrl("en");
        }
        private void button_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        private void textBlock_Site_Click(object sender, RoutedEventArgs e)
        {
            _LicenseManager.OpenSiteUrl("en");
        }

        private void HandleEsc(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                this.Close(); 
            }

        }

        /// <summary>
        /// Swaps the main grid for the licences grid; TextBlock_Licences_Click swaps them back.
        /// </summary>
        private void TextBlock_ReadLicences_Click(object sender, RoutedEventArgs e)
        {
            Grid_Main.Visibility = System.Windows.Visibility.Collapsed;
            Grid_Licences.Visibility = System.Windows.Visibility.Visible;
        }

        private void TextBlock_Licences_Click(object sender, RoutedEventArgs e)
        {
            Grid_Main.Visibility = System.Windows.Visibility.Visible;
            Grid_Licences.Visibility = System.Windows.Visibility.Collapsed;
        }

    


        public ObservableCollection<LicenceFile> EulaFiles { get; set; }
        public ObservableCollection<LicenceFile> OtherLicenceFiles { get; set; }

        /// <summary>
        /// The null check skips raising the event when no handler is subscribed.
        /// </summary>
        protected void RaizePropertyChanged(string aPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }









        /// <summary>
        /// Starts the file whose path is stored in the hyperlink's Tag with its default program. A
        /// path that does not exist is ignored without notice, and a null Tag throws on ToString.
        /// </summary>
        private void HyperLink(object sender, RoutedEventArgs e)
        {
            Hyperlink anHypelik = (Hyperlink)sender;
            string aUri = anHypelik.Tag.ToString();
            if (System.IO.File.Exists(aUri) == true)
                Process.Start(new ProcessStartInfo(aUri));
            else
                return;

        }
    }
}

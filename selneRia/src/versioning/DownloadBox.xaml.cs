/*
 * Shows a download in progress in the temp directory and lets the user cancel it. Start sizes the
 * progress column, creates a WebClient, begins an asynchronous download and makes the control
 * visible. Progress events update DownloadRate, which raises PropertyChanged so XAML bound through
 * DataContext = this can redraw. When the download finishes or is cancelled, DownloadCompleted or
 * DownloadCanceled fires with the output file path as the sender. The cancel link uses the client
 * created by Start, so Start has to run first.
 */
using System;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;


namespace selneRia.classes.versioning
{
    public partial class DownloadBox : UserControl, INotifyPropertyChanged
    {
        #region [Events]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Both handlers receive the downloaded file path as sender and null as event args, not
        /// this control.
        /// </summary>
        public EventHandler DownloadCompleted;
        public EventHandler DownloadCanceled;

        #endregion

        #region [Fields]

        /// <summary>
        /// Width of the progress column; values below 1 select star sizing in Start.
        /// </summary>
        private double dblProgressionBarWidth;
        private int intDownloadRate = 0;
        private string strOutputFile;
        private WebClient webClient = null;

        #endregion

        #region [Enumerations]

        public enum UpdateStatus { None = 0, Requested = 1, Canceled = 2 };

        #endregion

        #region [Properties]

        public int DownloadRate
        {
            get
            {
                return intDownloadRate;
            }
            set
            {
                // PropertyChanged is raised only on an actual change, so repeated progress events
                // with the same percentage do not refresh the binding.
                if (intDownloadRate != value)
                {
                    intDownloadRate = value;
                    RaizePropertyChanged("DownloadRate");
                }
            }
        }
        public double ProgressionBarWidth { get { return dblProgressionBarWidth; } set { dblProgressionBarWidth = value; } }

        #endregion

        #region [Constructors]

        public DownloadBox()
        {
            dblProgressionBarWidth = 100.00;
            webClient = null;

            // Stays hidden until Start has begun a download.
            Visibility = Visibility.Collapsed;
            InitializeComponent();
            DownloadRate = 0;
            // Bindings in the XAML resolve against this control's own properties, such as
            // DownloadRate.
            this.DataContext = this;
        }

        #endregion

        #region [Methods]

        public void Start(string aFileURI)
        {
            try
            {
                // For example, a width of 0 makes the column take the remaining space, while 250
                // fixes it at 250 pixels.
                if (dblProgressionBarWidth < 1)
                {
                    Grid_Root.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    Grid_Root.ColumnDefinitions[0].Width = new GridLength(dblProgressionBarWidth, GridUnitType.Pixel);
                }

                // The local file keeps the URI's file name; a URI ending in setup.msi is saved as
                // setup.msi in the folder named by the temp environment variable, overwriting any
                // file of that name.
                strOutputFile = Environment.GetEnvironmentVariable("temp") + "\\" + Path.GetFileName(aFileURI);
                webClient = new WebClient();

                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);

                webClient.DownloadFileAsync(new Uri(aFileURI), strOutputFile);

                Visibility = Visibility.Visible;
            }
            catch
            {
                // Any failure while starting, such as a malformed URI, lands here, and the control
                // stays collapsed.
                MessageBox.Show("An error occured while trying to download the file.", "Error");
            }
        }


        #endregion

        #region [Events]

        private void Hyperlink_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink objHyperlink = (Hyperlink)sender;

            objHyperlink.TextDecorations = TextDecorations.Underline;
        }

        private void Hyperlink_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink objHyperlink = (Hyperlink)sender;

            objHyperlink.TextDecorations = null;
        }

        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadRate = e.ProgressPercentage;
        }

        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download returns quietly, because the cancel click has already hidden
            // the control and raised DownloadCanceled.
            if (e.Cancelled) return;
            if (e.Error != null)
            {
                Visibility = Visibility.Collapsed;
                MessageBox.Show("An error occured while trying to download the file.", "Error");
                return;
            }
            // On success the control remains visible; hiding it is left to the DownloadCompleted
            // handler.
            if (DownloadCompleted != null) DownloadCompleted(strOutputFile, null);
        }

        protected void RaizePropertyChanged(string aPropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(aPropertyName));
        }

        private void Hyperlink_Cancel_Click(object sender, RoutedEventArgs e)
        {
            webClient.CancelAsync();
            this.Visibility = Visibility.Collapsed;

            if (DownloadCanceled != null) DownloadCanceled(strOutputFile, null);
        }

        #endregion
    }
}

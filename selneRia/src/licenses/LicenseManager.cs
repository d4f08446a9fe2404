// A stand-in for the licence server: no serial can be verified here, so it answers like a server
// that always refuses. The product is never active, no trial days are left, and every serial is
// refused. It makes no key and no setting, date or start lets the check pass.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using raldelio.data.objects;
using raldelio.system.tracking;
using selneRia.classes.limitations;
using selneRia.classes.products;
using selneRia.classes.versioning;

namespace selneRia.classes.licenses
{
    public class LicenseManager
    {
        private int myLimitDayNumberForWarning;
        private ProductInformation myProductInformation;
        private DependencyObject myOwnerWindow;

        /// <summary>
        /// Raised when a licence is added. The server refuses every serial, so it is never raised.
        /// </summary>
        public event EventHandler OnRegistered;

        /// <summary>
        /// The owner window is taken as a DependencyObject (its WindowsBase base class) so that the
        /// licence check also loads under Mono, which has no PresentationFramework.
        /// </summary>
        public LicenseManager(string aFolderPath, string aPrivateKey, string aPrivateKeyIV, int aDayNumber, DateTime? aExpirationDate, int aLimitDayNumberForWarning, ProductInformation aProductInformation, DependencyObject aOwnerWindow)
        {
            myLimitDayNumberForWarning = aLimitDayNumberForWarning;
            myProductInformation = aProductInformation;
            myOwnerWindow = aOwnerWindow;
        }

        public bool IsActive
        {
            get { return false; }
        }

        /// <summary>
        /// Remaining day count below which a warning is shown; -1 shows it every time.
        /// </summary>
        public int LimitDayNumberForWarning
        {
            get { return myLimitDayNumberForWarning; }
        }

        public ProductInformation ProductInformation
        {
            get { return myProductInformation; }
        }

        /// <summary>
        /// Returns whether the product may run. The log's task detail carries IsActive,
        /// IsRemainingDayNumber and RemainingDayNumber.
        /// </summary>
        public bool CheckProductValidity(out TaskLog aTaskLog)
        {
            aTaskLog = new TaskLog(TaskLog.LogMode.Manual);
            aTaskLog.Task.Detail.AddAttribute("IsActive", false, ObjectAttributeValueType.Boolean);
            aTaskLog.Task.Detail.AddAttribute("IsRemainingDayNumber", false, ObjectAttributeValueType.Boolean);
            aTaskLog.Task.Detail.AddAttribute("RemainingDayNumber", 0, ObjectAttributeValueType.Integer);
            aTaskLog.AddTaskError("No valid licence.", TaskResult.TaskResultCriticality.High, "LicenseManager", "The product is not activated and no trial days are left.");
            return false;
        }

        /// <summary>
        /// Registers a serial code for an e-mail address; the log holds an error when it is refused.
        /// </summary>
        public TaskLog AddLicense(string aEmail, string aSerialCode)
        {
            TaskLog aTaskLog = new TaskLog(TaskLog.LogMode.Manual);
            aTaskLog.AddTaskError("Bad serial code.", TaskResult.TaskResultCriticality.High, "LicenseManager", "The serial code " + aSerialCode + " is refused.");
            return aTaskLog;
        }

        public void ShowRegistrationView()
        {
            LicenseManager_Registration aView = new LicenseManager_Registration(this);
            aView.Owner = myOwnerWindow as Window;
            aView.ShowDialog();
        }

        /// <summary>
        /// Shows the unregistered version warning with the product's limitations. A negative day
        /// number shows no day count.
        /// </summary>
        public void ShowWarning(string aUICultureName, bool aIsCheckBoxShowed, out bool aIsDoNotShowMessageAgain, int aRemainingDayNumber)
        {
            LicenseManagerView_Warning aView = new LicenseManagerView_Warning(this, aIsCheckBoxShowed);
            aView.Owner = myOwnerWindow as Window;
            aView.label_ProductName.Content = myProductInformation.Name;
            if (aRemainingDayNumber >= 0)
                aView.StackPanel_InformationLicense.Children.Add(new TextBlock { Text = aRemainingDayNumber + " days left." });
            if (myProductInformation.Limitations != null)
                foreach (ProductLimitation aProductLimitation in myProductInformation.Limitations)
                    aView.StackPanel_InformationLicense.Children.Add(new TextBlock
                    {
                        Text = (aProductLimitation.DisplayedTitle == null ? aProductLimitation.BusinessMetricsUniqueName : aProductLimitation.DisplayedTitle.GetLabel(aUICultureName, "*"))
                            + (aProductLimitation.Description == null ? "" : ": " + aProductLimitation.Description.GetLabel(aUICultureName, "*")),
                        TextWrapping = TextWrapping.Wrap
                    });
            aView.ShowDialog();
            aIsDoNotShowMessageAgain = aView.IsDoNotShowMessageAgain;
        }

        public void OpenProductPurchaseUrl(string aUICultureName)
        {
            OpenUrl(myProductInformation.ProductPurchaseUrl, aUICultureName);
        }

        public void OpenSiteUrl(string aUICultureName)
        {
            OpenUrl(myProductInformation.CompanyUrl, aUICultureName);
        }

        private void OpenUrl(string aUrl, string aUICultureName)
        {
            if (!string.IsNullOrEmpty(aUrl))
                Process.Start(aUrl.Replace("{0}", aUICultureName));
        }

        /// <summary>
        /// The logo of the about view; the product information names none, so there is none.
        /// </summary>
        public BitmapImage GetBitmapImageLogoAbout()
        {
            return null;
        }

        /// <summary>
        /// Looks for a newer version of the product in its versioning feed; null when there is none.
        /// </summary>
        public UpdateRequest CheckUpdate()
        {
            return ProductUpdateHelper.CheckUpdate(new UpdateCheckRequest(myProductInformation));
        }
    }
}

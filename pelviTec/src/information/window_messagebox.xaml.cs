/*
 * Shows a modal message dialog with the same button and icon choices as the WPF MessageBox, plus
 * an optional help link. The constructor stores the text, caption, button set, icon and help
 * settings, and Refresh then maps them onto the XAML controls. The static Show method builds the
 * window, blocks in ShowDialog and returns the result that the closing handler wrote. Each button
 * click and the Escape key set _messageBoxResult before calling Close, so closing the window in
 * any other way leaves it at None. The help link opens its file only when the path exists on disk.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;


using cor_runtime_wdl;
using zallelor_winControls_wdl;


namespace pelviTec.controls.information
{
    /// <summary>
    /// Interaction logic for Window_MessageBox.xaml
    /// </summary>
    public partial class Window_MessageBox : Window
    {
        /// <summary>
        /// Read after the window closes; it holds None unless a button handler or the Escape
        /// handler set it first.
        /// </summary>
        public MessageBoxResult MessageBoxResult
        {
            get
            {
                return _messageBoxResult;
            }
            set
            {
                _messageBoxResult = value;
            }
        }

        Window _ownerWindow         = null;
        string _messageBoxText      = null;
        string _caption             = null;
        MessageBoxButton _messageBoxButton      = MessageBoxButton.OK;
        MessageBoxImage _messageBoxImage        = MessageBoxImage.None;
        MessageBoxResult _messageBoxResult      = MessageBoxResult.None;

        string _helpFileUri     = null;
        string _helpText        = null;



        /// <summary>
        /// The fields are assigned before InitializeComponent and Refresh reads them afterwards,
        /// because the named controls Refresh touches exist only once InitializeComponent has run.
        /// </summary>
        public Window_MessageBox(
			Window aOwnerWindow,
            string aMessageBoxText, 
            string aCaption,
            MessageBoxButton aMessageBoxButton  = MessageBoxButton.OK,
            MessageBoxImage aMessageBoxImage    = MessageBoxImage.None,
            string aHelpFileUri                 = null,
            string aHelpText                    = null)
        {
            _ownerWindow        = aOwnerWindow;
            _messageBoxText     = aMessageBoxText;
            _caption            = aCaption;
            _messageBoxButton   = aMessageBoxButton;
            _messageBoxImage    = aMessageBoxImage;
            _helpFileUri        = aHelpFileUri;
            _helpText           = aHelpText;

            this.Owner          = aOwnerWindow;
            this.InitializeComponent();
            Refresh();
        }

        /// <summary>
        /// ShowDialog blocks until one of the handlers calls Close, so the result read on the next
        /// line is final.
        /// </summary>
        public static MessageBoxResult Show(
			Window aOwnerWindow,
			string aMessageBoxText,
            string aCaption,
            MessageBoxButton aMessageBoxButton  = MessageBoxButton.OK,
            MessageBoxImage aMessageBoxImage    = MessageBoxImage.None,
            string aHelpFileUri                 = null,
            string aHelpText                    = null)
        {
            Window_MessageBox loMessageBox = new Window_MessageBox(
			                                        aOwnerWindow,
                                                    aMessageBoxText, 
                                                    aCaption,
                                                    aMessageBoxButton,
                                                    aMessageBoxImage,
                                                    aHelpFileUri,
                                                    aHelpText);

			loMessageBox.ShowDialog();
            return loMessageBox.MessageBoxResult;
        }

        public void Refresh()
        {
            // A null or empty caption collapses the whole caption row rather than showing an empty
            // label.
            StackPanel_Caption.Visibility       = String.IsNullOrEmpty(_caption) ? Visibility.Collapsed : Visibility.Visible;
            Label_Caption.Content               = _caption;
            TextBox_MessageBoxText.Text         = _messageBoxText;

            // All four buttons are hidden first so each case below only turns on its own set; a
            // value matching no case would leave no button visible.
            button_OK.Visibility                = 
                button_Yes.Visibility           = 
                button_No.Visibility            = 
                button_Cancel.Visibility        = Visibility.Collapsed;

            switch (_messageBoxButton)
            {
                case MessageBoxButton.OK:
                    button_OK.Visibility            = Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    button_OK.Visibility            = Visibility.Visible;
                    button_Cancel.Visibility        = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    button_Yes.Visibility           = Visibility.Visible;
                    button_No.Visibility            = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    button_Yes.Visibility           = Visibility.Visible;
                    button_No.Visibility            = Visibility.Visible;
                    button_Cancel.Visibility        = Visibility.Visible;
                    break;
            }

            // The image is made visible up front so that the None or default case is the only one
            // that hides it, which keeps repeated Refresh calls correct after the icon changes.
            Image_MessageBoxImage.Visibility    = Visibility.Visible;
            switch (_messageBoxImage)
            {
                case MessageBoxImage.Asterisk:      //-- Information
					Image_MessageBoxImage.Source    = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_message.png"));
                    break;
                case MessageBoxImage.Question:
					Image_MessageBoxImage.Source    = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_question.png"));
                    break;
                case MessageBoxImage.Exclamation:   //-- Warning
					Image_MessageBoxImage.Source    = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_warning.png"));
                    break;
                case MessageBoxImage.Hand:          //-- Critical = Error
					Image_MessageBoxImage.Source    = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_error.png"));
                    break;
                case MessageBoxImage.None:
                default:
                    Image_MessageBoxImage.Visibility    = Visibility.Collapsed;
                    break;
            }

            // Example: with a help path and no help text, the link shows "Know more"; with a help
            // path and the text "Manual", it shows "Manual"; with no help path, the link is hidden
            // and the label just receives the help text.
            TextBlock_KnowMore.Visibility   = (String.IsNullOrEmpty(_helpFileUri)) ? Visibility.Collapsed : Visibility.Visible;
            if (String.IsNullOrEmpty(_helpFileUri) || (!String.IsNullOrEmpty(_helpText)) )
                Label_KnowMore.Content          = _helpText;
            else
                Label_KnowMore.Content          = "Know more";
        }

        #region EVENT HANDLERS
        private void _Window_MessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape picks the declining answer for the button set: Cancel where a Cancel button
            // exists, No for YesNo, and None for OK alone.
            if (e.Key == Key.Escape)
            {
                switch (_messageBoxButton)
                {
                    case MessageBoxButton.OKCancel:
                    case MessageBoxButton.YesNoCancel:
                        _messageBoxResult = MessageBoxResult.Cancel;
                        break;
                    case MessageBoxButton.YesNo:
                        _messageBoxResult = MessageBoxResult.No;
                        break;
                    default:
                        _messageBoxResult = MessageBoxResult.None;
                        break;
                }
                this.Close();
                return;
            }
        }

        private void _Window_MessageBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left mouse button is down, so other buttons return
            // without dragging.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            this.DragMove();
        }

        private void _HyperLink_KnowMore_Click(object sender, RoutedEventArgs e)
        {
            // Only a path that File.Exists finds is opened, so an empty path or a missing file
            // makes the click do nothing; a web address also counts as missing here.
            if (String.IsNullOrEmpty(_helpFileUri))
                return;

            if (!File.Exists(_helpFileUri))
                return;

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_helpFileUri));
        }

        private void _Hyperlink_MouseEnter(object sender, EventArgs e)
        {
            // The cast assumes that this handler and the MouseLeave handler are attached only to
            // Hyperlink elements; any other sender would throw InvalidCastException.
            Hyperlink loHyperLink = (Hyperlink)sender;
            loHyperLink.TextDecorations = TextDecorations.Underline;
        }

        private void _Hyperlink_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink loHyperLink = (Hyperlink)sender;
            loHyperLink.TextDecorations = null;
        }

        /// <summary>
        /// Each button handler writes its result before Close, which ends ShowDialog inside Show.
        /// </summary>
        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            _messageBoxResult = MessageBoxResult.OK;
            Close();
        }

        private void button_Yes_Click(object sender, RoutedEventArgs e)
        {
            _messageBoxResult = MessageBoxResult.Yes;
            Close();
        }

        private void button_No_Click(object sender, RoutedEventArgs e)
        {
            _messageBoxResult = MessageBoxResult.No;
            Close();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            _messageBoxResult = MessageBoxResult.Cancel;
            Close();
        }


        #endregion

    }
}

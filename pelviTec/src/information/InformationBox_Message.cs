/*
 * Draws one banner for an AutomaticMessage: Refresh picks an icon for the message kind, shows the
 * localized label as plain text or as a link, and hides the close image for messages shown
 * forever. Closing hides the banner and, unless the message is session-only, stores a hidden flag
 * in the selected project's user profile and saves it. Clicking the link opens a panel derived
 * from LinkUri and hides the banner. The constructor only stores its arguments, so nothing is
 * drawn until Refresh is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using raldelio.system.tracking;
using cor_runtime_wdl.application.rights;
using sydeVan.projects.bpm;
using pelviTec.main;

namespace pelviTec.controls.information
{
    public partial class InformationBox_Message : UserControl
    {
        MainController iMainController = null;
        AutomaticMessage iAutomaticMessage = null;


        public AutomaticMessage AutomaticMessage
        {
            get { return iAutomaticMessage; }
            set { iAutomaticMessage = value; }
        }




        public InformationBox_Message(MainController aMainController, AutomaticMessage aAutomaticMessage)
        {
            iMainController = aMainController;
            iAutomaticMessage = aAutomaticMessage;
            InitializeComponent();
        }


        public void Refresh()
        {
            // Without both references there is nothing to draw, so the XAML defaults stay as they
            // are.
            if (iMainController == null || iAutomaticMessage == null) return;


            // Kinds other than Message, Warning and Error leave the image source unchanged.
            switch (iAutomaticMessage.Kind)
            {
                case TaskResult.TaskResultKind.Message:
                    Image_MessageKind.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_message.png"));
                    break;
                case TaskResult.TaskResultKind.Warning:
                    Image_MessageKind.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_warning.png"));
                    break;
                case TaskResult.TaskResultKind.Error:
                    Image_MessageKind.Source = new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_error.png"));
                    break;
            }


            // A null or empty LinkUri puts the label in Label_Custom and collapses the hyperlink
            // TextBlock. Otherwise the hyperlink label gets the text and the plain label is
            // collapsed, so only one of the two is ever visible.
            if (string.IsNullOrEmpty(iAutomaticMessage.LinkUri))
            {
                Label_Custom.Content = iAutomaticMessage.Label.GetLabel(iMainController.UserPreferenceStatement.CurrentUICultureName, "*");
                TextBlock_Custom.Visibility = Visibility.Collapsed;
            }
            else
            {
                Label_Custom_Hyperlink.Content = iAutomaticMessage.Label.GetLabel(iMainController.UserPreferenceStatement.CurrentUICultureName, "*");
                Label_Custom.Visibility = Visibility.Collapsed;
            }


            // Only Forever messages lose the close image; every other display option can be
            // dismissed.
            if (iAutomaticMessage.DisplayOption == AutomaticMessage.AutomaticMessage_DisplayOption.Forever)
            {
                Image_Close.Visibility = Visibility.Collapsed;
            }



        }







        /// <summary>
        /// Underlines the link while the pointer is over it, and Hyperlink_MouseLeave removes the
        /// underline. The sender must be a Hyperlink, or the cast throws.
        /// </summary>
        void Hyperlink_MouseEnter(object sender, EventArgs e)
        {
            Hyperlink vHyperlink = (Hyperlink)sender;
            vHyperlink.TextDecorations = TextDecorations.Underline;
        }

        void Hyperlink_MouseLeave(object sender, EventArgs e)
        {
            Hyperlink vHyperlink = (Hyperlink)sender;
            vHyperlink.TextDecorations = null;
        }

        private void Image_Close_MouseUp(object sender, RoutedEventArgs e)
        {
            // Session messages are only hidden for this view; all other closable kinds store an
            // "isHidden_" flag keyed by message Id in the user's "automaticMessages" default
            // profile and save it.
            if (iAutomaticMessage.DisplayOption != AutomaticMessage.AutomaticMessage_DisplayOption.Session)
            {
                iMainController.SelectedProject.UserProject.AddOptionProfileStatement("automaticMessages").AddProfile("default").AddAttribute("isHidden_" + iAutomaticMessage.Id, true, raldelio.data.objects.ObjectAttributeValueType.Text);
                iMainController.SelectedProject.UserProject.Save();
            }


            // The banner is collapsed in every case, including Session messages, for which no flag
            // is stored.
            this.Visibility = Visibility.Collapsed;
        }

        private void Label_Custom_Hyperlink_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(iAutomaticMessage.LinkUri))
            {
                // LinkUri is lower-cased, then each "$" becomes "_" and any "section#" is removed.
                // For example, "Section#Users$List" becomes "section#users$list", then
                // "section#users_list", then "users_list".
                iMainController.ShowPanel(iAutomaticMessage.LinkUri.ToLower().Replace("$", "_").Replace("section#", ""));

                this.Visibility = Visibility.Collapsed;
            }
        }




    }
}

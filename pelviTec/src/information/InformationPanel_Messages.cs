/*
 * Stacks one InformationBox_Message per AutomaticMessage in StackPanel_Root. Initialize chooses
 * which list to show, and Refresh rebuilds the whole panel from that list on every call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using raldelio.system.tracking;
using cor_runtime_wdl.application.rights;
using pelviTec.main;

namespace pelviTec.controls.information
{
    public partial class InformationPanel_Messages : UserControl
    {
        MainController iMainController = null;
        List<AutomaticMessage> iAutomaticMessages = null;


        public MainController MainController
        {
            get { return iMainController; }
            set { iMainController = value; }
        }


        public List<AutomaticMessage> AutomaticMessages
        {
            get { return iAutomaticMessages; }
            set { iAutomaticMessages = value; }
        }




        public InformationPanel_Messages()
        {
            InitializeComponent();
        }

        public InformationPanel_Messages(MainController aMainController)
            :this()
        { 
            iMainController = aMainController;
        }


        public void Initialize(List<AutomaticMessage> someAutomaticMessages = null)
        {
            // A list passed in takes priority. With none, the controller's InformationMessages is
            // used, or a new empty list if no controller is set.
            iAutomaticMessages = someAutomaticMessages == null ? iMainController == null ? new List<AutomaticMessage>() : iMainController.InformationMessages : someAutomaticMessages;
            
            Refresh();
        }


        public void Refresh()
        {
            // Clearing first stops repeated Refresh calls from piling up duplicate boxes, and it
            // also empties the panel when the list is null.
            StackPanel_Root.Children.Clear();


            if (iAutomaticMessages == null) return;


            foreach (AutomaticMessage vAutomaticMessage in iAutomaticMessages)
            {

                // Each box shares this panel's controller and is refreshed before it is added.
                // With a null controller, the box keeps its XAML defaults.
                InformationBox_Message vInformationBox_Message = new InformationBox_Message(iMainController, vAutomaticMessage);
                vInformationBox_Message.VerticalAlignment = VerticalAlignment.Top;
                vInformationBox_Message.Refresh();


                StackPanel_Root.Children.Add(vInformationBox_Message);



            }
        }



        /// <summary>
        /// Underlines the hovered link, and Hyperlink_MouseLeave removes the underline. The sender
        /// must be a Hyperlink, or the cast throws.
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







    }
}

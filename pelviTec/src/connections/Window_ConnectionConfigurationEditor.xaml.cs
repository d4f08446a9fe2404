/*
 * Edits the option attributes of one connection configuration in a form box. The constructor sets
 * the owner and configuration, then runs Initialize, which supplies the form box's edit, save and
 * cancel icons, binds OptionDetail (or a null attribute list when no configuration is given) and
 * calls Refresh. IsEchaped tells the caller how the window closed: it is false only after the
 * close button, and true after Escape or any other close.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;


using raldelio.data.objects;
using raldelio.data.connections;

using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.system.tracking;




namespace pelviTec.controls.connections
{
    public partial class Window_ConnectionConfigurationEditor : System.Windows.Window
    {

        /// <summary>
        /// Starts true and is reset to true by every Refresh, so only a close-button click leaves
        /// it false.
        /// </summary>
        public bool IsEchaped { get => mIsEchaped; set => mIsEchaped = value; }

        private bool mIsEchaped = true;
        private raldelio.data.connections.ConnectionConfiguration mConnectionConfiguration = null;

        public Window_ConnectionConfigurationEditor(Window aWindow, raldelio.data.connections.ConnectionConfiguration aConnectionConfiguration)
        {
            InitializeComponent();
            this.Owner = aWindow;
            mConnectionConfiguration = aConnectionConfiguration;
            Initialize();
        }
        public void Initialize()
        {


            #region [- Object Detail -]
            formBox_Settings.ImageSourceSet = new zallelor_winControls_wdl.controls.databind.forms.viewers.FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png"))
            };



            // With no configuration the form gets a null attribute list, and Refresh then shows
            // the no-attribute label.
            if (mConnectionConfiguration != null) formBox_Settings.SetObject(mConnectionConfiguration.OptionDetail, (pbl_bizLibFormsGrids_blb.classes.forms.DataForm)null); else formBox_Settings.SetObject((List<ObjectAttribute>)null);
            Refresh();
            #endregion

        }
        public void Refresh()
        {
            IsEchaped = true;
            formBox_Settings.Refresh();
            // The null check comes first so a missing configuration never reaches OptionDetail;
            // the label also shows when OptionDetail has zero attributes.
            Label_NoAttribute.Visibility = (mConnectionConfiguration == null || mConnectionConfiguration.OptionDetail.Attributes.Count == 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }




        #region [- Object Detail -]
        private void formBox_Settings_AttributeUpdated(pbl_bizLibFormsGrids_blb.classes.forms.DataFormAttribute aFormAttribute, TaskLog aTaskLog)
        {
        }
        #endregion


        /// <summary>
        /// Escape closes without touching IsEchaped, so it stays true, as for any close other than
        /// the button.
        /// </summary>
        private void Window_ConnectionConfigurationEditor_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Escape) { this.Close(); return; } }
        private void button_Close_Click(object sender, RoutedEventArgs e) { IsEchaped = false; this.Close(); }
    }
}

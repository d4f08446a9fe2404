/*
 * Opens a modal editor for an ObjectDetail. The constructor stores a clone of the passed detail,
 * hands it to formBox_Settings together with edit, save and cancel icons, and sets the title when
 * one is supplied. IsEchaped is set to true in Initialize, and only the Update button clears it
 * before closing, so Escape or any other way of closing leaves it true. After the window closes,
 * OptionDetail returns the clone that was given to the form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using raldelio.data.objects;

using zallelor_winControls_wdl.controls.databind.forms.viewers;

namespace pelviTec.controls.options
{
    /// <summary>
    /// Interaction logic for Window_OptionSettingsEditor.xaml
    /// </summary>
    public partial class Window_OptionSettingsEditor : Window
    {

        public ObjectDetail OptionDetail
        {
            get
            {
                return _objectDetail;
            }
            set
            {
                _objectDetail = value;
            }
        }

        /// <summary>
        /// Stays true unless the window was closed through the Update button.
        /// </summary>
        public bool IsEchaped { get; set; }



        ObjectDetail _objectDetail      = null;

        public Window_OptionSettingsEditor(Window aWindow, ObjectDetail aObjectDetail, string aTitleText = null)
        {
            this.Owner                  = aWindow;
            // InitializeComponent must run before Initialize, because formBox_Settings exists only
            // after it.
            this.InitializeComponent();
            // A null detail stays null and is passed to SetObject as null; otherwise the form
            // receives the result of Clone, not the caller's reference.
            _objectDetail               = aObjectDetail == null ? null : aObjectDetail.Clone();

            Initialize();

            // When no title is given, the title from the XAML stays; the early return comes last,
            // so it skips nothing else.
            if (aTitleText == null)
                return;
            this.Title                  = aTitleText;
        }

        public void Initialize()
        {
            // Reset here so that a call to Initialize counts the window as escaped until Update is
            // pressed.
            IsEchaped                                   = true;

            FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet loImageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet
            {
                Source_Edit                                 = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
                Source_Save                                 = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
                Source_SaveCancel                           = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png")),
            };

            formBox_Settings.ImageSourceSet     = loImageSourceSet;
            formBox_Settings.SetObject(_objectDetail, null);
            Refresh();
        }

        public void Refresh()
        {
            formBox_Settings.Refresh();
        }

        #region EVENT HANDLERS
        private void _Window_OptionSettingsEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
                return;

            this.Close();
        }

        private void button_Update_Click(object sender, RoutedEventArgs e)
        {
            IsEchaped       = false;
            this.Close();
        }
        #endregion

    }
}

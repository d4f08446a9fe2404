/*
 * Shows a dialog that edits delimited-text format settings in place. Refresh selects the field
 * delimiter, text delimiter and encoding items whose Tag matches the stored value, falling back to
 * the first item, and sets the header box. Each selection handler clears its setting, then stores
 * the selected item's Tag, so every change reaches the settings object at once. Only the update
 * button sets IsEchaped to false, so after closing it tells a confirm apart from any other close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using raldelio.data.information;
using garbeRen.informationKinds.settings;
using raldelio.data.settings;

namespace quasaRen.controls.settings {
    /// <summary>
    /// Interaktionslogik für FormatSettingsEditor_PlainTextDelimited.xaml
    /// </summary>
    [Serializable]
    public partial class FormatSettingsEditor_PlainTextDelimited: Window {
        public bool IsEchaped { get; set; }

        /// <summary>
        /// Holds the reference the caller passed in, so the caller's object receives every edit.
        /// </summary>
        private FormatSettings_File_PlainTextDelimited myFormatSettings_File_PlainTextDelimited = null;

        public FormatSettingsEditor_PlainTextDelimited(Window aWindow,
                FormatSettings_File_PlainTextDelimited aSettingsDefinition, InformationCarrier aInformationCarrier) {
            Owner = aWindow;
            InitializeComponent();

            myFormatSettings_File_PlainTextDelimited = aSettingsDefinition;

            Initialize();
        }

        public void Initialize() {
            // Reset here and cleared only by the update button.
            IsEchaped = true;

            Refresh();
        }
        public void Refresh() {
            if( myFormatSettings_File_PlainTextDelimited == null )
                return;

            // For example, a stored FieldDelimiter with no item of that Tag selects index 0. The
            // handler then replaces the stored value with that item's Tag.
            ComboBox_FieldDelimiters.SelectedItem = ComboBox_FieldDelimiters.Items.Cast<ComboBoxItem>()
                .Where(Item => ((string)Item.Tag) == myFormatSettings_File_PlainTextDelimited.FieldDelimiter).FirstOrDefault();
            if( ComboBox_FieldDelimiters.SelectedItem == null )
                ComboBox_FieldDelimiters.SelectedIndex = 0;

            ComboBox_TextDelimiters.SelectedItem = ComboBox_TextDelimiters.Items.Cast<ComboBoxItem>()
                .Where(Item => ((string)Item.Tag) == myFormatSettings_File_PlainTextDelimited.TextDelimiter).FirstOrDefault();
            if( ComboBox_TextDelimiters.SelectedItem == null )
                ComboBox_TextDelimiters.SelectedIndex = 0;

            ComboBox_Encodings.SelectedItem = ComboBox_Encodings.Items.Cast<ComboBoxItem>()
                .Where(Item => ((string)Item.Tag) == myFormatSettings_File_PlainTextDelimited.Encoding).FirstOrDefault();
            if( ComboBox_Encodings.SelectedItem == null )
                ComboBox_Encodings.SelectedIndex = 0;

            CheckBox_HasHeader.IsChecked = myFormatSettings_File_PlainTextDelimited.HasHeader;
        }

        /// <summary>
        /// Escape closes with IsEchaped still true.
        /// </summary>
        void myKeyDown(object sender, KeyEventArgs e) {
            if( e.Key == Key.Escape ) {
                Close();
            }
        }

        /// <summary>
        /// DragMove needs the left button held down, so other presses return early.
        /// </summary>
        void myMouseDown(object sender, MouseEventArgs e) {
            if( e.LeftButton != MouseButtonState.Pressed ) {
                return;
            }

            DragMove();
        }

        private void myImage_MouseDown(object sender, MouseButtonEventArgs e) {
            Close();
        }

        private void myButton_Update_Click(object sender, RoutedEventArgs e) {
            IsEchaped = false;
            Close();
        }

        void myCheckBox_HasHeader_Checked(object sender, RoutedEventArgs e) {
            // IsChecked is nullable and only true counts, so an unchecked or indeterminate box
            // stores false.
            myFormatSettings_File_PlainTextDelimited.HasHeader = CheckBox_HasHeader.IsChecked == true;
        }

        void myComboBox_FieldDelimiters_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Cleared first so that a null selection or an item without a Tag leaves an empty
            // delimiter rather than the previous one.
            myFormatSettings_File_PlainTextDelimited.FieldDelimiter = "";

            ComboBoxItem tSelected = ((ComboBoxItem)ComboBox_FieldDelimiters.SelectedItem);
            if( tSelected == null || tSelected.Tag == null )
                return;

            myFormatSettings_File_PlainTextDelimited.FieldDelimiter = tSelected.Tag.ToString();
        }

        void myComboBox_TextDelimiters_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Same pattern as the field delimiter: the value stays empty unless the selected item
            // carries a Tag.
            myFormatSettings_File_PlainTextDelimited.TextDelimiter = "";

            ComboBoxItem tSelected = ((ComboBoxItem)ComboBox_TextDelimiters.SelectedItem);
            if( tSelected == null || tSelected.Tag == null )
                return;

            myFormatSettings_File_PlainTextDelimited.TextDelimiter = tSelected.Tag.ToString();
        }

        void myComboBox_Encodings_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Same clear-then-store pattern, so the encoding is empty when nothing with a Tag is
            // selected.
            myFormatSettings_File_PlainTextDelimited.Encoding = "";

            ComboBoxItem tSelected = ((ComboBoxItem)ComboBox_Encodings.SelectedItem);
            if( tSelected == null || tSelected.Tag == null )
                return;

            myFormatSettings_File_PlainTextDelimited.Encoding = tSelected.Tag.ToString();
        }
    }
}

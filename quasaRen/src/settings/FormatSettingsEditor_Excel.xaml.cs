/*
 * Shows a dialog that edits an Excel file's format settings in place. The constructor registers
 * the settings on the file's configuration, Initialize reads the sheet names and Refresh loads the
 * version, sheet and header values into the controls. Event handlers write each change straight
 * back into the settings object. Only the update button sets IsEchaped to false. Changing the
 * version reruns Initialize, and myIsInsideRefresh stops Refresh's own version selection from
 * starting that loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using raldelio.data.information;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.data.settings;
using raldelio.system.tracking;
using garbeRen.classes.documents.handlers;
using garbeRen.informationKinds.settings;

namespace quasaRen.controls.settings {
    /// <summary>
    /// Interaktionslogik für FormatSettingsEditor_Excel.xaml
    /// </summary>
    public partial class FormatSettingsEditor_Excel: Window {
        /// <summary>
        /// True after every Initialize; only the update button clears it, so Escape, the image
        /// click and any other close leave it true.
        /// </summary>
        public bool IsEchaped { get; set; }

        private RepositoryFile myRepositoryFile = null;
        private FormatSettings_File_Excel myFormatSettings_File_Excel = null;
        private List<string> mySheetNames = new List<string>();
        /// <summary>
        /// Set while Refresh picks the version, so the version handler stores the value but skips
        /// Initialize, which would call Refresh again.
        /// </summary>
        private bool myIsInsideRefresh = false;

        public FormatSettingsEditor_Excel(Window aWindow,
                FormatSettings_File_Excel aSettingsDefinition, InformationCarrier aInformationCarrier) {
            Owner = aWindow;
            InitializeComponent();

            myFormatSettings_File_Excel = aSettingsDefinition;
            // The settings are registered on the file's configuration before Initialize reads the
            // sheet names from that file.
            myRepositoryFile = aInformationCarrier as RepositoryFile;
            if( myRepositoryFile.Configuration != null )
                myRepositoryFile.Configuration.SetSettingsObject(myFormatSettings_File_Excel,
                    InformationReferenceSourceKind.XmlString);

            Initialize();
        }

        public void Initialize() {
            IsEchaped = true;

            {
                TaskLog taskLog = new TaskLog();
                mySheetNames = TableDocumentHandler_Excel.GetSheetNames(myRepositoryFile, ref taskLog);

                Refresh();
            }
        }

        public void Refresh() {
            if( myFormatSettings_File_Excel == null )
                return;

            myIsInsideRefresh = true;
            // Picks the item whose Tag equals the stored Version, else the first item. Because the
            // version handler writes the selection back, a Version with no matching item is
            // replaced by the first item's Tag.
            ComboBox_Versions.SelectedItem = ComboBox_Versions.Items.Cast<ComboBoxItem>()
                .Where(Item => ((string)Item.Tag) == myFormatSettings_File_Excel.Version).FirstOrDefault();
            if( ComboBox_Versions.SelectedItem == null )
                ComboBox_Versions.SelectedIndex = 0;
            myIsInsideRefresh = false;

            {
                TaskLog taskLog = new TaskLog();
                // Captured before the list is rebuilt, so the lookup below uses the stored name
                // even if selection handlers write SheetName during the rebuild.
                string tStoredSheetName = myFormatSettings_File_Excel.SheetName;
                // When the sheet names are null, the previous items stay in the list.
                if( mySheetNames != null ) {
                    ComboBox_SheetNames.Items.Clear();
                    // Each item shows the user-format name, but it keeps the raw sheet name in
                    // Tag, which matching and storing use.
                    foreach( string tSheetName in mySheetNames )
                        ComboBox_SheetNames.Items.Add(new ComboBoxItem {
                            Content = TableDocumentHandler_Excel.GetSheetNameInUserFormat(
                                tSheetName
                            ),
                            Tag = tSheetName
                        });
                }

                ComboBox_SheetNames.SelectedItem = ComboBox_SheetNames.Items.Cast<ComboBoxItem>()
                    .Where(Item => ((string)Item.Tag) == tStoredSheetName).FirstOrDefault();
                if( ComboBox_SheetNames.SelectedItem == null )
                    ComboBox_SheetNames.SelectedIndex = 0;
            }

            CheckBox_HasHeader.IsChecked = myFormatSettings_File_Excel.HasHeader;
        }

        void myKeyDown(object sender, KeyEventArgs e) {
            if( e.Key == Key.Escape ) {
                Close();
            }
        }

        void myMouseDown(object sender, MouseEventArgs e) {
            // DragMove needs the left button held down, so other presses return early.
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
            myFormatSettings_File_Excel.HasHeader = CheckBox_HasHeader.IsChecked == true;
        }

        void myComboBox_FieldDelimiters_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Cleared first so that a missing selection or Tag leaves Version empty. During
            // Refresh the value is still stored; only Initialize is skipped.
            myFormatSettings_File_Excel.Version = "";

            ComboBoxItem tSelected = (ComboBoxItem)ComboBox_Versions.SelectedItem;
            if( tSelected != null && tSelected.Tag != null )
                myFormatSettings_File_Excel.Version = tSelected.Tag.ToString();

            if( myIsInsideRefresh == true )
                return;

            Initialize();
        }

        private void TextBox_SheetName_TextChanged(object sender, TextChangedEventArgs e) {
            // Matches the typed text against the raw names in Tag, not the displayed text. Either
            // way SheetName ends up equal to the box's text.
            ComboBoxItem tSelected = ComboBox_SheetNames.Items.Cast<ComboBoxItem>()
                    .Where(Item => ((string)Item.Tag) == ComboBox_SheetNames.Text).FirstOrDefault();
            if( tSelected == null ) {
                myFormatSettings_File_Excel.SheetName = ComboBox_SheetNames.Text;
                return;
            }

            myFormatSettings_File_Excel.SheetName = tSelected.Tag.ToString();
        }

        void myComboBox_TextDelimiters_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Clearing the list leaves no selection, so that case returns and SheetName keeps its
            // value.
            if( ComboBox_SheetNames.SelectedItem == null  )
                return;

            myFormatSettings_File_Excel.SheetName = ((ComboBoxItem)ComboBox_SheetNames.SelectedItem).Tag.ToString();
        }
    }
}

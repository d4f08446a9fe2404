/*
 * Shows one text of a multi-language attribute whose values are stored as XML in a form attribute,
 * and offers a popup that lists the configured options and lets the user edit the text for each
 * one. Refresh parses the stored XML and shows one label in the read-only viewer box. RefreshPopup
 * parses the same XML into the shared _objAttrs working copy and fills the options list. The
 * selection handler loads the chosen option's text, the text-changed handler writes each edit back
 * into _objAttrs, and Save serializes _objAttrs into the form attribute. The refresh methods use
 * controls that only GetViewerControl and GetPopupControl create, so those must run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.data.@global;
using raldelio.system.tracking;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    /// <summary>
    /// Popup viewer for editing the per-language texts of a global object attribute.
    /// </summary>
    public class PopupFormBoxAttributeViewer_GlobalObjectAttributeEditor : PopupFormBoxAttributeViewer
    {
        /// <summary>
        /// Read-only box created by GetViewerControl; only Refresh writes to it.
        /// </summary>
        private TextBox mTextbox_Viewer = null;
        /// <summary>
        /// Working copy shared by the popup handlers: set by RefreshPopup, changed by the Add and
        /// text-changed handlers, then serialized and reset to null by Save.
        /// </summary>
        GlobalObjectAttribute _objAttrs = null;

        /// <summary>
        /// Holds DataFormAttributeOption items; its selection decides which key mTextbox_Value
        /// edits.
        /// </summary>
        ListBox mListBox_Options = null;
        /// <summary>
        /// Editor for the selected option's text; it stays read-only while nothing is selected.
        /// </summary>
        TextBox mTextbox_Value = null;
        /// <summary>
        /// Source list for the Add button, placed in the collapsed gridSelected.
        /// </summary>
        ListBox mListBox_Selected = null;
        Button mButton_Add = null;
          
        /// <summary>
        /// Initializes a new instance of the PopupFormBoxAttributeViewer_GlobalObjectAttributeEditor class.
        /// </summary>
        public PopupFormBoxAttributeViewer_GlobalObjectAttributeEditor()
            : base()
        {            
        }

        /// <summary>
        /// Initializes a new instance of the PopupFormBoxAttributeViewer_GlobalObjectAttributeEditor class.
        /// </summary>
        /// <param name="aDataFormAttribute">Form attribute shown by the viewer.</param>
        /// <param name="aIsReadOnly">Whether the viewer is read-only.</param>
        /// <param name="aImageSourceSet">Images used by the viewer.</param>
        public PopupFormBoxAttributeViewer_GlobalObjectAttributeEditor(DataFormAttribute aDataFormAttribute,
            Boolean aIsReadOnly,
            FormBoxAttributeViewer_ImageSourceSet aImageSourceSet)
            : base(aDataFormAttribute,
                aIsReadOnly,
                aImageSourceSet)
        {            
        }

        /// <summary>
        /// Refreshes the viewer information.
        /// </summary>
        public override void Refresh()
        {
            // The base refresh runs before the viewer text is set.
            base.Refresh();

            if (myDataFormAttribute != null)
            {
                // The stored value is the XML form of the attribute; the TaskLog passed to the
                // parser is not read afterwards.
                string xmlAttrs = myDataFormAttribute.GetValue();
                var tl = new TaskLog();
                GlobalObjectAttribute objAttrs = GlobalObjectAttribute.LoadFromXmlString(xmlAttrs, false, tl);

                // If parsing fails or there are no values, the viewer text is left as it was
                // rather than cleared.
                if ((objAttrs != null) && (objAttrs.Values.Count > 0))
                {
                    // The CurrentKey control option chooses the shown label; for example, with
                    // values en "Hello" and fr "Bonjour", "fr" shows "Bonjour" and an empty key
                    // falls back to the first value, "Hello".
                    string currentKey = myDataFormAttribute.GetControlOptionValue("CurrentKey");                    
                    if (currentKey != "")
                        mTextbox_Viewer.Text = objAttrs.GetLabel(currentKey);
                    else
                        mTextbox_Viewer.Text = objAttrs.Values[0].Label;
                }
            }
        }

        /// <summary>
        /// Refreshes the viewer's popup.
        /// </summary>
        public override void RefreshPopup()
        {
            // Drops the previous working copy so unsaved edits from an earlier popup session are
            // not reused.
            _objAttrs = null;

            if (myDataFormAttribute != null)
            {
                // Remove all the current options
                mListBox_Options.Items.Clear();
                // The options list is cleared before the text is reset, so the TextChanged raised
                // by the reset finds no selection; otherwise it would call AddValue on _objAttrs,
                // which is null at this point.
                mListBox_Selected.Items.Clear();
                mTextbox_Value.Text = "";

                string xmlAttrs = myDataFormAttribute.GetValue();
                var tl = new TaskLog();
                _objAttrs = GlobalObjectAttribute.LoadFromXmlString(xmlAttrs, false, tl);

                // Empty or unparsable XML yields an empty attribute, so the handlers always have
                // an object to write into.
                if (_objAttrs == null)
                    _objAttrs = new GlobalObjectAttribute();

                if (_objAttrs != null)
                {
                    if (myDataFormAttribute.Options != null)
                    {
                        foreach (DataFormAttributeOption attOpt in myDataFormAttribute.Options)
                        {
                            mListBox_Options.Items.Add(attOpt);
                            // SingleOrDefault throws if two stored values share a key; any option
                            // with no stored value gets an empty label, and stored values whose
                            // keys match no option are kept and saved back unchanged.
                            GlobalObjectAttributeValue currentValue = _objAttrs.Values.SingleOrDefault(e => e.Key == attOpt.Value);
                            if (currentValue == null)
                                _objAttrs.AddValue(new GlobalObjectAttributeValue(attOpt.Value, ""));
                        }
                    }
                }

                // The list was just cleared, so this selects the first option whenever there is
                // one, and the selection handler then loads its text into the editor.
                if ((mListBox_Options.SelectedItem == null) && (mListBox_Options.Items.Count > 0))
                    mListBox_Options.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns the viewer control associated with this viewer.
        /// </summary>
        /// <returns>A Control if successful. Otherwise null.</returns>
        public override Control GetViewerControl()
        {
            // The viewer box stretches to fill its slot and cannot be edited directly.
            mTextbox_Viewer = new TextBox() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                IsReadOnly = true
            };

            return mTextbox_Viewer;
        }
       
        /// <summary>
        /// Retrieves the popup portion of the viewer.
        /// </summary>
        /// <returns>Control if successful. Otherwise null.</returns>
        public override Grid GetPopupControl()
        {
            Grid grid = new Grid()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };
            // The outer rows are a star row for the list and editor, a 0.5-pixel row shared by the
            // add/remove label and gridSelected, and an auto-sized row.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.5, GridUnitType.Pixel) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Auto) });

            Label lblAddRemoveLanguages = new Label()
            {
                Content = "Add/remove languages",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };

            grid.Children.Add(lblAddRemoveLanguages);
            Grid.SetRow(lblAddRemoveLanguages, 1);

            Grid gridLabel = new Grid()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };

            // Three columns: the options list, a very thin column for the splitter, and the text
            // editor.
            gridLabel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
            gridLabel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.1, GridUnitType.Pixel) });
            gridLabel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });

            // The header row is 0.5 pixels high and the star row holds the list and editor.
            gridLabel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.5, GridUnitType.Pixel) });
            gridLabel.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.1, GridUnitType.Star) });

            grid.Children.Add(gridLabel);
            Grid.SetRow(gridLabel, 0);

            Label lblLanguages = new Label()
            {
                Content = "Languages",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };

            Label lblText = new Label()
            {
                Content = "Text",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };

            // The headers sit in row 0, above columns 0 and 2.
            Grid.SetRow(lblLanguages, 0);
            Grid.SetColumn(lblLanguages, 0);
            Grid.SetRow(lblText, 0);
            Grid.SetColumn(lblText, 2);

            gridLabel.Children.Add(lblLanguages);
            gridLabel.Children.Add(lblText);

            mListBox_Options = new ListBox() {};
            // RefreshPopup depends on this handler to fill the editor when it sets SelectedIndex.
            mListBox_Options.SelectionChanged += new SelectionChangedEventHandler(this.mListBox_Options_SelectionChanged);
            Grid.SetRow(mListBox_Options, 1);
            Grid.SetColumn(mListBox_Options, 0);
            gridLabel.Children.Add(mListBox_Options);

            GridSplitter gridSplitter = new GridSplitter()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
            };

            Grid.SetRow(gridSplitter, 0);
            // The splitter spans both rows of the middle column so the list and editor can be
            // resized.
            Grid.SetRowSpan(gridSplitter, 2);
            Grid.SetColumn(gridSplitter, 1);
            gridLabel.Children.Add(gridSplitter);

            mTextbox_Value = new TextBox() { IsReadOnly = true};
            // Every change to the text, including each keystroke, is written straight into
            // _objAttrs.
            mTextbox_Value.TextChanged += new TextChangedEventHandler(this.mTextbox_Value_TextChanged);

            Grid.SetRow(mTextbox_Value, 1);
            Grid.SetColumn(mTextbox_Value, 2);
            gridLabel.Children.Add(mTextbox_Value);        

            // Collapsed, so the source list and the Add button are not shown.
            Grid gridSelected = new Grid()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Visibility = Visibility.Collapsed
            };

            // A 2 : 0.5 star ratio gives the list 80% of the width and the button 20%.
            gridSelected.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2.0, GridUnitType.Star) });
            gridSelected.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });

            grid.Children.Add(gridSelected);
            Grid.SetRow(gridSelected, 1);

            mListBox_Selected = new ListBox() { };
            gridSelected.Children.Add(mListBox_Selected);
            Grid.SetColumn(mListBox_Selected, 0);

            mButton_Add = new Button()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Height = 25.0,
                Content = "Add"
            };
            mButton_Add.Click += new RoutedEventHandler(this.mButton_Add_Click);
            gridSelected.Children.Add(mButton_Add);

            Grid.SetColumn(mButton_Add, 1);

            return grid;
        }

        /// <summary>
        /// Handles the selection change of the options list. It shows the text
        /// of the selected option for editing.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void mListBox_Options_SelectionChanged(
            object sender,
            SelectionChangedEventArgs e)
        {
            // This handler is only attached to mListBox_Options, so sender is that list.
            ListBox listBox = sender as System.Windows.Controls.ListBox;
            DataFormAttributeOption selectedItem = (listBox.SelectedItem as DataFormAttributeOption);
            // The editor is read-only by default and becomes editable only when an option is
            // selected.
            mTextbox_Value.IsReadOnly = true;
            if (selectedItem != null)
            {
                mTextbox_Value.IsReadOnly = false;
                // Setting Text raises TextChanged, which passes this same label back to AddValue
                // under the selected key.
                mTextbox_Value.Text = _objAttrs.GetLabel(selectedItem.Value);
                mTextbox_Value.Focus();
            }
            else
            {
                // With no selection, TextChanged ignores this reset, so nothing is written.
                mTextbox_Value.Text = "";
            }
        }

        /// <summary>
        /// Handles the Button_Add.Click event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void mButton_Add_Click(object sender, RoutedEventArgs e)
        {      
            if (mListBox_Selected.SelectedItem != null)
            {
                // An option already in the list is skipped, so each option appears at most once.
                if (!mListBox_Options.Items.Contains(mListBox_Selected.SelectedItem))
                {
                    mListBox_Options.Items.Add(mListBox_Selected.SelectedItem);
                    // A newly added option starts with an empty label until the user types one.
                    _objAttrs.AddValue((mListBox_Selected.SelectedItem as DataFormAttributeOption).Value, "");
                }                
            }
        }

        /// <summary>
        /// Handles the Button_Save.Click event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected override void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written unless an option is selected; in either case UpdateAttribute
            // still runs below.
            if (mListBox_Options.SelectedItem != null)
            {
                if (_objAttrs != null)
                {
                    string xmlAttr = _objAttrs.ToXml();
                    myDataFormAttribute.SetValue(xmlAttr);
                    // Cleared after saving, so the next popup session starts from the XML that
                    // RefreshPopup reloads.
                    _objAttrs = null;
                }
            }

            UpdateAttribute();
        }

        /// <summary>
        /// Stores the editor text as the label for the selected option's key; for example, typing
        /// "Hi" with "fr" selected calls AddValue("fr", "H") and then AddValue("fr", "Hi").
        /// </summary>
        private void mTextbox_Value_TextChanged(
             object sender,
             TextChangedEventArgs e)
        {
            if (mListBox_Options.SelectedItem != null)
            {
                _objAttrs.AddValue((mListBox_Options.SelectedItem as DataFormAttributeOption).Value, mTextbox_Value.Text);
            }
        }                      
    }
}

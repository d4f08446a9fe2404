/*
 * Shows one attribute's string value in a labelled text box and writes edits back: setting
 * ObjectAttribute calls Refresh, which loads the value with the change handler detached, and
 * TextBox_TextChanged then passes each later edit to SetValue.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using raldelio.business.universe;
using raldelio.data.objects;
using pbl_bizLibBpm_blb.classes.actions;
using pelviTec.main;

namespace pelviTec.controls.attributes
{
    /// <summary>
    /// Viewer of a database table attribute (text value): the value is edited in a text box and
    /// stored on every change.
    /// </summary>
    public class AttributeViewer_DataSchema : UserControl
    {
        ObjectAttribute myObjectAttribute;
        TextBox myTextBox;

        public MainController MainController { get; set; }
        public BusinessUniverse BusinessUniverse { get; set; }
        public BpmActionProfile ActionProfile { get; set; }
        public List<AttributeViewerHandler.Option> Options { get; set; }

        public AttributeViewer_DataSchema()
        {
            // Starts empty so callers can add options without creating the list.
            Options = new List<AttributeViewerHandler.Option>();

            DockPanel lDockPanel = new DockPanel() { Margin = new Thickness(0, 2, 0, 2) };
            TextBlock lLabel = new TextBlock() { Text = "Table", Width = 100, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(lLabel, Dock.Left);
            lDockPanel.Children.Add(lLabel);
            // As the last child of a DockPanel, which fills by default, the text box takes the
            // width left beside the 100-wide label.
            myTextBox = new TextBox();
            lDockPanel.Children.Add(myTextBox);
            Content = lDockPanel;
        }

        public ObjectAttribute ObjectAttribute
        {
            get { return myObjectAttribute; }
            set
            {
                myObjectAttribute = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            // Detaching first keeps the load from raising TextChanged and writing the shown value
            // straight back to the attribute; removing a handler that is not attached does
            // nothing, so the first call is harmless.
            myTextBox.TextChanged -= TextBox_TextChanged;
            myTextBox.Text = myObjectAttribute == null ? "" : myObjectAttribute.GetStringValue();
            // With no attribute the box is empty and disabled.
            myTextBox.IsEnabled = myObjectAttribute != null;
            myTextBox.TextChanged += TextBox_TextChanged;
        }

        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (myObjectAttribute != null)
                myObjectAttribute.SetValue(myTextBox.Text);
        }
    }
}

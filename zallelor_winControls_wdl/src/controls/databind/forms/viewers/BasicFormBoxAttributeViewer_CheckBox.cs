/*
 * Shows one form attribute as a tick box and stores its state as text. GetViewerControl builds the
 * CheckBox and hooks its tick and untick events. Refresh loads the attribute's text into that box,
 * so it needs the box built first. Every change writes "True" or "False" back and then runs the
 * shared save handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Resources;

using pbl_bizLibFormsGrids_blb.classes.forms;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    public partial class BasicFormBoxAttributeViewer_CheckBox
        : BasicFormBoxAttributeViewer
    {
        /// <summary>
        /// Tick-box editor for one DataFormAttribute. Both constructors force the Direct edition
        /// mode, whatever mode is passed in.
        /// </summary>
        CheckBox myCheckBox;

        public BasicFormBoxAttributeViewer_CheckBox()
            : base()
        {
            EditionMode = BasicFormBoxAttributeViewer_EditionMode.Direct;
        }

        public BasicFormBoxAttributeViewer_CheckBox(DataFormAttribute aDataFormAttribute,
            bool aIsReadOnly,
            BasicFormBoxAttributeViewer_EditionMode aEditionMode,
            FormBoxAttributeViewer_ImageSourceSet aImageSet)
            : base(aDataFormAttribute, aIsReadOnly, aEditionMode, aImageSet)
        {
            EditionMode = BasicFormBoxAttributeViewer_EditionMode.Direct;
        }

        /// <summary>
        /// Each call builds a new CheckBox and keeps it in myCheckBox, which Refresh, the change
        /// handler and SetFocus all use.
        /// </summary>
        public override Control GetViewerControl()
        {
            myCheckBox = new CheckBox()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(7, 5, 7, 7)
            };

            // Because the mode is forced to Direct, both handlers are always attached, so ticking
            // and unticking are both saved at once.
            if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Direct ||
                EditionMode == BasicFormBoxAttributeViewer_EditionMode.Edition)
                myCheckBox.Checked += CheckBox_CheckedChanged;

            if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Direct ||
                EditionMode == BasicFormBoxAttributeViewer_EditionMode.Edition)
                myCheckBox.Unchecked += CheckBox_CheckedChanged;

            return myCheckBox;
        }

        public override void Refresh()
        {
            base.Refresh();

            // Does nothing until GetViewerControl has built the box, or while no attribute is
            // bound.
            if (myCheckBox != null && myDataFormAttribute != null)
            {
                // The handlers come off while IsChecked is set, so loading a value does not count
                // as a user change and trigger a save. They go back on afterwards, which leaves
                // one subscription of each.
                myCheckBox.Checked -= CheckBox_CheckedChanged;
                myCheckBox.Unchecked -= CheckBox_CheckedChanged;

                bool lIsChecked;
                // Only text that bool.TryParse reads as true ticks the box: "True" or "true" ticks
                // it, while "False", "yes" or text that fails to parse leaves it unticked.
                myCheckBox.IsChecked = bool.TryParse(myDataFormAttribute.GetValue(), out lIsChecked) && lIsChecked;
                myCheckBox.IsEnabled = !myIsReadOnly;

                myCheckBox.Checked += CheckBox_CheckedChanged;
                myCheckBox.Unchecked += CheckBox_CheckedChanged;
            }
        }

        /// <summary>
        /// Stores the tick as "True" or "False" and saves it.
        /// </summary>
        void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (myDataFormAttribute != null)
                myDataFormAttribute.SetValue(myCheckBox.IsChecked == true ? "True" : "False");

            // The save handler runs even when no attribute is bound.
            Button_Save_Click(sender, e);
        }

        public override void SetFocus()
        {
            if (myCheckBox != null)
                myCheckBox.Focus();
        }
    }
}

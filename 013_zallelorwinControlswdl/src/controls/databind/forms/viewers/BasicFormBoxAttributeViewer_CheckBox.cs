using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Resources;

using raldelio.system.diagnostics;
using pbl_bizLibFormsGrids_blb.classes.forms;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    public partial class BasicFormBoxAttributeViewer_CheckBox
        : BasicFormBoxAttributeViewer
    {
        /// <summary>
        /// Tick-box editor for one DataFormAttribute. Both constructors force the Normal edition
        /// mode, whatever mode is passed in.
        /// </summary>
        CheckBox myCheckBox;

        public BasicFormBoxAttributeViewer_CheckBox()
            : base()
        {
            EditionMode = BasicFormBoxAttributeViewer_EditionMode.Normal;
        }

        public BasicFormBoxAttributeViewer_CheckBox(DataFormAttribute aDataFormAttribute,
            bool aIsReadOnly,
            BasicFormBoxAttributeViewer_EditionMode aEditionMode,
            FormBoxAttributeViewer_ImageSourceSet aImageSet)
            : base(aDataFormAttribute, aIsReadOnly, aEditionMode, aImageSet)
        {
            EditionMode = BasicFormBoxAttributeViewer_EditionMode.Normal;
        }

        public override Control GetViewerControl()
        {
            myCheckBox = new CheckBox()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(7, 5, 7, 7)
            };

            // Because the mode is forced to Normal, both handlers are always attached, so ticking
            // and unticking are both saved at once.
            if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Normal ||
                EditionMode == BasicFormBoxAttributeViewer_EditionMode.Locked)
                myCheckBox.Checked += CheckBox_CheckedChanged;

            if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Normal ||
                EditionMode == BasicFormBoxAttributeViewer_EditionMode.Locked)
                myCheckBox.Unchecked += CheckBox_CheckedChanged;

            return myCheckBox;
        }

        public override void SetFocus()
        {
            if (myCheckBox != null)
                myCheckBox.Focus();
        }
    }
}

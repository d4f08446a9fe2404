/*
 * Builds the in-place editing layout for a viewer and tracks whether its field is open. In Direct
 * or Edition mode, or when read-only, BuildContent returns the bare control. Otherwise it adds
 * edit, save and cancel buttons beside the control. Refresh keeps the buttons' visibility in step
 * with myCurrentMode. The click handlers switch the mode and refresh, then focus the field, raise
 * a cancel or run UpdateAttribute.
 */
using System.Windows;
using System.Windows.Controls;

using raldelio.system.tracking;
using pbl_bizLibFormsGrids_blb.classes.forms;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    /// <summary>
    /// Viewer edited in place. Direct and Edition modes keep the field open and save each change;
    /// View and AutomaticInPlace show the value with an edit button, and the field opens until it
    /// is saved (Enter or the save button) or the edit is cancelled.
    /// </summary>
    public abstract class BasicFormBoxAttributeViewer
        : FormBoxAttributeViewer
    {
        public enum BasicFormBoxAttributeViewer_EditionMode
        {
            Direct,
            Edition,
            View,
            AutomaticInPlace
        }

        /// <summary>
        /// The viewer's own state: Insert while its field is open for typing.
        /// </summary>
        public enum BasicFormBoxAttributeViewer_CurrentMode
        {
            View,
            Insert
        }

        /// <summary>
        /// Starts in View. Only Refresh, for editable always-open fields, and the edit button
        /// switch it to Insert.
        /// </summary>
        protected BasicFormBoxAttributeViewer_CurrentMode myCurrentMode = BasicFormBoxAttributeViewer_CurrentMode.View;

        Button myButton_Edit;
        Button myButton_Save;
        Button myButton_Cancel;

        public BasicFormBoxAttributeViewer_EditionMode EditionMode { get; set; }

        protected BasicFormBoxAttributeViewer()
            : base()
        {
        }

        protected BasicFormBoxAttributeViewer(DataFormAttribute aDataFormAttribute,
            bool aIsReadOnly,
            BasicFormBoxAttributeViewer_EditionMode aEditionMode,
            FormBoxAttributeViewer_ImageSourceSet aImageSet)
            : base(aDataFormAttribute, aIsReadOnly, aImageSet)
        {
            EditionMode = aEditionMode;
        }

        /// <summary>
        /// True for Direct and Edition, whose viewers never get buttons.
        /// </summary>
        bool IsAlwaysOpen
        {
            get
            {
                return EditionMode == BasicFormBoxAttributeViewer_EditionMode.Direct ||
                    EditionMode == BasicFormBoxAttributeViewer_EditionMode.Edition;
            }
        }

        public override UIElement BuildContent()
        {
            Control lControl = GetViewerControl();

            // Read-only viewers get no buttons, so their mode stays View.
            if (IsAlwaysOpen || myIsReadOnly)
                return lControl;

            DockPanel lDockPanel = new DockPanel() { LastChildFill = true };
            myButton_Edit = CreateImageButton(myImageSourceSet.Source_Edit, "Edit", Button_Edit_Click);
            myButton_Save = CreateImageButton(myImageSourceSet.Source_Save, "Save", Button_Save_Click);
            myButton_Cancel = CreateImageButton(myImageSourceSet.Source_SaveCancel, "Cancel", Button_Cancel_Click);

            // Buttons docked right take the rightmost free slot in the order they are added, so
            // Cancel sits rightmost with Save and then Edit to its left. The control, added last,
            // fills the rest. Edit hides while Save and Cancel show, so a closed field reads
            // [control][Edit] and an open one reads [control][Save][Cancel].
            foreach (Button lButton in new Button[] { myButton_Cancel, myButton_Save, myButton_Edit })
            {
                DockPanel.SetDock(lButton, Dock.Right);
                lDockPanel.Children.Add(lButton);
            }
            lDockPanel.Children.Add(lControl);

            return lDockPanel;
        }

        public override void Refresh()
        {
            // Editable always-open viewers are put back in Insert on every refresh.
            if (IsAlwaysOpen && !myIsReadOnly)
                myCurrentMode = BasicFormBoxAttributeViewer_CurrentMode.Insert;

            // The buttons exist only when BuildContent made the docked layout, so other viewers
            // skip this.
            if (myButton_Edit != null)
            {
                bool lIsOpen = myCurrentMode == BasicFormBoxAttributeViewer_CurrentMode.Insert;
                myButton_Edit.Visibility = lIsOpen ? Visibility.Collapsed : Visibility.Visible;
                myButton_Save.Visibility = myButton_Cancel.Visibility = lIsOpen ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        void Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            myCurrentMode = BasicFormBoxAttributeViewer_CurrentMode.Insert;
            Refresh();
            // Focus comes after the refresh, once the field is open.
            SetFocus();
        }

        void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            myCurrentMode = BasicFormBoxAttributeViewer_CurrentMode.View;
            Refresh();
            // The cancel event carries an empty log.
            CancelUpdate(new TaskLog());
        }

        protected override void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            // The mode is set before UpdateAttribute runs, so the field closes even when an
            // Updating handler logs an error and the update is cancelled. Always-open fields stay
            // in Insert.
            if (!IsAlwaysOpen)
                myCurrentMode = BasicFormBoxAttributeViewer_CurrentMode.View;

            UpdateAttribute();

            if (!IsAlwaysOpen)
                Refresh();
        }
    }
}

/*
 * Shows the value in a control with an edit button and edits it in a popup placed under that
 * control. BuildContent builds the popup once, with the subclass's GetPopupControl above
 * right-aligned save and cancel buttons. The edit button calls RefreshPopup and opens the popup.
 * Save closes it, runs Button_Save_Click and refreshes the viewer, while cancel closes it and
 * raises UpdateCanceled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.system.tracking;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    /// <summary>
    /// Viewer that shows its value in a control and edits it in a popup, opened by the edit
    /// button; the popup's save button calls Button_Save_Click, its cancel button closes it.
    /// </summary>
    public abstract class PopupFormBoxAttributeViewer
        : FormBoxAttributeViewer
    {
        /// <summary>
        /// Created only by BuildContent for editable viewers, in the same place as the buttons
        /// whose handlers use it.
        /// </summary>
        Popup myPopup;

        protected PopupFormBoxAttributeViewer()
            : base()
        {
        }

        protected PopupFormBoxAttributeViewer(DataFormAttribute aDataFormAttribute,
            bool aIsReadOnly,
            FormBoxAttributeViewer_ImageSourceSet aImageSourceSet)
            : base(aDataFormAttribute, aIsReadOnly, aImageSourceSet)
        {
        }

        /// <summary>
        /// The popup's editing area, which the popup panel fills above its buttons.
        /// </summary>
        public abstract Grid GetPopupControl();

        public virtual void RefreshPopup()
        {
        }

        public override UIElement BuildContent()
        {
            Control lControl = GetViewerControl();

            // A read-only viewer gets the bare control, with no edit button and no popup.
            if (myIsReadOnly)
                return lControl;

            DockPanel lDockPanel = new DockPanel() { LastChildFill = true };
            Button lButton_Edit = CreateImageButton(myImageSourceSet.Source_Edit, "Edit", Button_Edit_Click);
            DockPanel.SetDock(lButton_Edit, Dock.Right);
            lDockPanel.Children.Add(lButton_Edit);
            lDockPanel.Children.Add(lControl);

            StackPanel lButtons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            lButtons.Children.Add(CreateImageButton(myImageSourceSet.Source_Save, "Save", Button_PopupSave_Click));
            lButtons.Children.Add(CreateImageButton(myImageSourceSet.Source_SaveCancel, "Cancel", Button_PopupCancel_Click));

            // The minimum size keeps the popup at least 300 by 200 even when the editing area is
            // small.
            DockPanel lPopupPanel = new DockPanel() { LastChildFill = true, Background = SystemColors.WindowBrush, MinWidth = 300, MinHeight = 200 };
            DockPanel.SetDock(lButtons, Dock.Bottom);
            lPopupPanel.Children.Add(lButtons);
            lPopupPanel.Children.Add(GetPopupControl());

            // With StaysOpen false, a click outside closes the popup. That path raises no cancel
            // event and saves nothing.
            myPopup = new Popup()
            {
                PlacementTarget = lControl,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = new Border() { BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1), Child = lPopupPanel }
            };
            lDockPanel.Children.Add(myPopup);

            return lDockPanel;
        }

        void Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            // RefreshPopup runs before the popup opens, so the subclass can load the current value
            // into it first.
            RefreshPopup();
            myPopup.IsOpen = true;
        }

        void Button_PopupSave_Click(object sender, RoutedEventArgs e)
        {
            // The popup is closed before saving, so it is shut whether the update goes through or
            // is cancelled.
            myPopup.IsOpen = false;
            Button_Save_Click(sender, e);
            // Refresh follows the save so the viewer shows its state after the update handlers
            // have run.
            Refresh();
        }

        void Button_PopupCancel_Click(object sender, RoutedEventArgs e)
        {
            myPopup.IsOpen = false;
            // The cancel event carries an empty log.
            CancelUpdate(new TaskLog());
        }
    }
}

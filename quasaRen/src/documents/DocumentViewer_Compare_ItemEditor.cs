/*
 * Lists the estimated destination rows of a TableRowCrossReference in a list box built in code,
 * and reports the one picked through TableRowCrossReferenceValidated. ShowDialog(reference,
 * result) refills the list, keeps the reference for the event, and blocks in the base modal
 * ShowDialog. Validate hides the window, which ends the modal call, and then raises the event.
 * Closing is cancelled and turned into Hide, so the same instance can be shown again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using garbeRen.classes.crossReferences.results;

namespace quasaRen.controls.documents
{
    /// <summary>
    /// Chooses the destination row of an undefined cross reference among its estimated rows
    /// (best mark first). "Validate" raises TableRowCrossReferenceValidated with the chosen
    /// estimated row as sender. The window is created once and reused, so closing only hides it.
    /// </summary>
    public class DocumentViewer_Compare_ItemEditor : Window
    {
        public event EventHandler<DocumentViewer_Compare.TableRowCrossReferenceEventArgument> TableRowCrossReferenceValidated;

        TableRowCrossReference myTableRowCrossReference;
        ListBox myListBox = new ListBox();

        public DocumentViewer_Compare_ItemEditor(Window aOwnerWindow)
        {
            Owner = aOwnerWindow;
            Title = "Select the destination row";
            Width = 500;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // IsDefault lets the Enter key trigger Validate.
            Button lButton_Validate = new Button() { Content = "Validate", MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            lButton_Validate.Click += Button_Validate_Click;

            DockPanel lDockPanel = new DockPanel() { Margin = new Thickness(5) };
            // The button is docked to the bottom and added before the list box, which, as the last
            // child, fills the rest of the panel.
            DockPanel.SetDock(lButton_Validate, Dock.Bottom);
            lDockPanel.Children.Add(lButton_Validate);
            lDockPanel.Children.Add(myListBox);
            Content = lDockPanel;

            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        public bool? ShowDialog(TableRowCrossReference aTableRowCrossReference, CrossReferenceResult aCrossReferenceResult)
        {
            myTableRowCrossReference = aTableRowCrossReference;

            myListBox.Items.Clear();
            // Rows are listed highest mark first: marks 0.8, 0.95 and 0.5 are listed as 0.95, 0.8,
            // 0.5. Each text reads like "Row 12 (0.95): a | b", and Tag keeps the estimated row so
            // it can be sent with the event.
            foreach (TableRowReference_Estimated lEstimated in aTableRowCrossReference.DestinationTableRowReferences.OrderByDescending(r => r.Mark))
                myListBox.Items.Add(new ListBoxItem()
                {
                    Content = "Row " + lEstimated.RowIndex + " (" + lEstimated.Mark + "): " + string.Join(" | ", lEstimated.RowShowedColumns.Select(c => c.Value)),
                    Tag = lEstimated
                });

            return ShowDialog();
        }

        void Button_Validate_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem lItem = myListBox.SelectedItem as ListBoxItem;
            // With nothing selected, the click does nothing and the window stays open.
            if (lItem == null)
                return;

            Hide();

            if (TableRowCrossReferenceValidated != null)
                TableRowCrossReferenceValidated(lItem.Tag, new DocumentViewer_Compare.TableRowCrossReferenceEventArgument(myTableRowCrossReference));
        }
    }
}

/*
 * Holds what every field editor shares: the DataFormAttribute it edits, its read-only flag, the
 * icons for its buttons and three update events. Subclasses supply the control through
 * GetViewerControl and may wrap it in BuildContent. UpdateAttribute raises Updating with a fresh
 * TaskLog. If a handler logged errors or exceptions, it raises UpdateCanceled with that log and
 * stops; otherwise it raises Updated with the same log.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using raldelio.system.tracking;
using pbl_bizLibFormsGrids_blb.classes.forms;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    /// <summary>
    /// Base of the field editors that a form box shows, one per DataFormAttribute. A viewer edits
    /// the attribute's value; UpdateAttribute announces the change (Updating, then Updated or
    /// UpdateCanceled when a handler logged an error).
    /// </summary>
    public abstract class FormBoxAttributeViewer : UserControl
    {
        public delegate void AttributeEventHandler(DataFormAttribute aDataFormAttribute, TaskLog aTaskLog);

        /// <summary>
        /// Icons of the edit, save and cancel buttons.
        /// </summary>
        public class FormBoxAttributeViewer_ImageSourceSet
        {
            public ImageSource Source_Edit { get; set; }
            public ImageSource Source_Save { get; set; }
            public ImageSource Source_SaveCancel { get; set; }
        }

        protected DataFormAttribute myDataFormAttribute;
        protected bool myIsReadOnly;
        protected FormBoxAttributeViewer_ImageSourceSet myImageSourceSet;

        public event AttributeEventHandler OnAttributeUpdating;
        public event AttributeEventHandler OnAttributeUpdated;
        public event AttributeEventHandler OnAttributeUpdateCanceled;

        protected FormBoxAttributeViewer()
        {
        }

        protected FormBoxAttributeViewer(DataFormAttribute aDataFormAttribute,
            bool aIsReadOnly,
            FormBoxAttributeViewer_ImageSourceSet aImageSourceSet)
        {
            myDataFormAttribute = aDataFormAttribute;
            myIsReadOnly = aIsReadOnly;
            // A null set is replaced by an empty one, so buttons show their text in place of an
            // icon.
            myImageSourceSet = aImageSourceSet ?? new FormBoxAttributeViewer_ImageSourceSet();
        }

        public DataFormAttribute DataFormAttribute
        {
            get { return myDataFormAttribute; }
        }

        /// <summary>
        /// The control that shows and edits the value, which subclasses must supply.
        /// </summary>
        public abstract Control GetViewerControl();

        /// <summary>
        /// The viewer's content; the form box shows it.
        /// </summary>
        public virtual UIElement BuildContent()
        {
            return GetViewerControl();
        }

        public virtual void Refresh()
        {
        }

        public virtual void SetFocus()
        {
        }

        /// <summary>
        /// The default save only runs UpdateAttribute. The basic viewer overrides it, and the popup
        /// viewer calls it from its own save button.
        /// </summary>
        protected virtual void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            UpdateAttribute();
        }

        protected void UpdateAttribute()
        {
            // One log is shared by all Updating handlers and then passed to Updated or
            // UpdateCanceled, so the check below sees an error from any handler.
            TaskLog lTaskLog = new TaskLog();

            if (OnAttributeUpdating != null)
                OnAttributeUpdating(myDataFormAttribute, lTaskLog);

            // In ObjectFormBox the object is written on Updated, so an error logged here leaves
            // the object unchanged.
            if (lTaskLog.HasTaskErrorsOrExceptions())
            {
                CancelUpdate(lTaskLog);
                return;
            }

            if (OnAttributeUpdated != null)
                OnAttributeUpdated(myDataFormAttribute, lTaskLog);
        }

        protected void CancelUpdate(TaskLog aTaskLog)
        {
            // With no subscribers this does nothing, as with the other two events.
            if (OnAttributeUpdateCanceled != null)
                OnAttributeUpdateCanceled(myDataFormAttribute, aTaskLog);
        }

        protected Button CreateImageButton(ImageSource aImageSource, string aText, RoutedEventHandler aHandler)
        {
            // With an icon the button shows a 16 by 16 image and keeps the text as its tooltip.
            // Without one, the text itself is the content.
            Button lButton = new Button()
            {
                Content = aImageSource != null ? (object)new Image() { Source = aImageSource, Width = 16, Height = 16 } : aText,
                ToolTip = aText,
                Margin = new Thickness(2, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            lButton.Click += aHandler;
            return lButton;
        }
    }
}

/*
 * Lays out a form for one object in a two-column WPF grid, with a label on the left and a viewer
 * for each DataFormAttribute on the right. SetObject stores the object and a new DataForm, and
 * Build then reads every value into the attributes, creates and places the viewers and wires their
 * events. Values move through the attributes as strings: GetBoundValue reads a public property by
 * reflection and SetBoundValue writes it back, and subclasses can override both. On a viewer's
 * Updated event the value is written into the object before the form raises its own
 * OnAttributeUpdated. Updating and UpdateCanceled are passed on unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using raldelio.data.controls;
using raldelio.data.@global;
using raldelio.system.tracking;
using pbl_bizLibFormsGrids_blb.classes.forms;
using zallelor_winControls_wdl.controls.databind.forms.viewers;

namespace zallelor_winControls_wdl.controls.databind.forms
{
    /// <summary>
    /// Form of one object: one row per DataFormAttribute (label, then a viewer chosen by the
    /// attribute's control type). Each attribute reads and writes the object's property named by
    /// its BoundDataField (GlobalObjectAttribute properties as their XML).
    /// </summary>
    public class ObjectFormBox : UserControl
    {
        /// <summary>
        /// The bound object. Build treats null as read-only, and ReadValues gives every attribute
        /// an empty value for it.
        /// </summary>
        protected object myObject;
        Grid myGrid = new Grid();
        List<FormBoxAttributeViewer> myViewers = new List<FormBoxAttributeViewer>();

        public event FormBoxAttributeViewer.AttributeEventHandler OnAttributeUpdating;
        public event FormBoxAttributeViewer.AttributeEventHandler OnAttributeUpdated;
        public event FormBoxAttributeViewer.AttributeEventHandler OnAttributeUpdateCanceled;

        public ObjectFormBox()
        {
            // Default width in device-independent units of the label column. Build reads it, so a
            // change shows only on the next build.
            LeftColumnWidth = 150;
            Content = myGrid;
        }

        public DataForm DataForm { get; protected set; }

        public FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet ImageSourceSet { get; set; }

        public string CurrentUICulture { get; set; }

        public DataForm.FormBoxMode CurrentMode { get; set; }

        public BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode EditionMode { get; set; }

        public bool IsReadOnly { get; set; }

        public double LeftColumnWidth { get; set; }

        /// <summary>
        /// Build reads IsReadOnly, CurrentMode, EditionMode, ImageSourceSet and LeftColumnWidth, so
        /// set them before this call. Later changes show only after the next SetObject.
        /// </summary>
        public void SetObject(object aObject, List<DataFormAttribute> someDataFormAttributes)
        {
            myObject = aObject;
            DataForm = new DataForm();
            if (someDataFormAttributes != null)
                foreach (DataFormAttribute lDataFormAttribute in someDataFormAttributes)
                    DataForm.AddAttribute(lDataFormAttribute);

            Build();
        }

        /// <summary>
        /// Reads the values again from the object and shows them.
        /// </summary>
        public void Refresh()
        {
            // Values are read before the viewers refresh, so each viewer shows what the object
            // holds now.
            ReadValues();
            foreach (FormBoxAttributeViewer lViewer in myViewers)
                lViewer.Refresh();
        }

        /// <summary>
        /// Needs DataForm to be set, as both SetObject paths do first. It rebuilds every row from
        /// scratch and forgets the old viewers.
        /// </summary>
        protected void Build()
        {
            myViewers.Clear();
            myGrid.Children.Clear();
            myGrid.RowDefinitions.Clear();
            myGrid.ColumnDefinitions.Clear();
            myGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(LeftColumnWidth) });
            myGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Read first so the viewers built below start from the object's current values.
            ReadValues();

            // The whole form is read-only when IsReadOnly is set, when there is no object, or in
            // the View or ViewOnly mode. An attribute's own IsReadOnly can only add to this, not
            // lift it.
            bool lIsReadOnly = IsReadOnly || myObject == null ||
                CurrentMode == DataForm.FormBoxMode.View || CurrentMode == DataForm.FormBoxMode.ViewOnly;

            foreach (DataFormAttribute lDataFormAttribute in DataForm.Attributes)
            {
                FormBoxAttributeViewer lViewer = CreateViewer(lDataFormAttribute, lIsReadOnly || lDataFormAttribute.IsReadOnly);
                lViewer.OnAttributeUpdating += Viewer_OnAttributeUpdating;
                lViewer.OnAttributeUpdated += Viewer_OnAttributeUpdated;
                lViewer.OnAttributeUpdateCanceled += Viewer_OnAttributeUpdateCanceled;
                lViewer.Content = lViewer.BuildContent();

                double lWidth;
                // Width is parsed with the invariant culture, so "120.5" gives 120.5 in any UI
                // culture and pins the viewer left at that width. An empty or unparsable width
                // leaves the viewer stretched across its column.
                if (double.TryParse(lDataFormAttribute.Width, NumberStyles.Float, CultureInfo.InvariantCulture, out lWidth))
                {
                    lViewer.Width = lWidth;
                    lViewer.HorizontalAlignment = HorizontalAlignment.Left;
                }
                lViewer.Margin = new Thickness(0, 2, 0, 2);

                Label lLabel = new Label() { Content = lDataFormAttribute.Text, VerticalAlignment = VerticalAlignment.Top };

                // Each attribute appends one auto-height row. The label stays in column 0 by
                // default, and the viewer goes to column 1.
                myGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                Grid.SetRow(lLabel, myGrid.RowDefinitions.Count - 1);
                Grid.SetRow(lViewer, myGrid.RowDefinitions.Count - 1);
                Grid.SetColumn(lViewer, 1);
                myGrid.Children.Add(lLabel);
                myGrid.Children.Add(lViewer);

                myViewers.Add(lViewer);
                lViewer.Refresh();

                // Every attribute marked IsFocus gets SetFocus called, in row order.
                if (lDataFormAttribute.IsFocus)
                    lViewer.SetFocus();
            }
        }

        FormBoxAttributeViewer CreateViewer(DataFormAttribute aDataFormAttribute, bool aIsReadOnly)
        {
            // CheckBox, GlobalObjectEditor, MemoTextBox and PasswordTextBox each get their own
            // viewer. Any other type gets a normal text box, made read-only for Label. The popup
            // editor takes no EditionMode.
            switch (aDataFormAttribute.ControlType)
            {
                case DataControlType.CheckBox:
                    return new BasicFormBoxAttributeViewer_CheckBox(aDataFormAttribute, aIsReadOnly, EditionMode, ImageSourceSet);
                case DataControlType.GlobalObjectEditor:
                    return new PopupFormBoxAttributeViewer_GlobalObjectAttributeEditor(aDataFormAttribute, aIsReadOnly, ImageSourceSet);
                case DataControlType.MemoTextBox:
                    return new BasicFormBoxAttributeViewer_TextBox(aDataFormAttribute, aIsReadOnly, EditionMode, BasicFormBoxAttributeViewer_TextBox.BasicFormBoxAttributeViewer_TextBoxKind.Memo, ImageSourceSet);
                case DataControlType.PasswordTextBox:
                    return new BasicFormBoxAttributeViewer_TextBox(aDataFormAttribute, aIsReadOnly, EditionMode, BasicFormBoxAttributeViewer_TextBox.BasicFormBoxAttributeViewer_TextBoxKind.Password, ImageSourceSet);
                default:
                    return new BasicFormBoxAttributeViewer_TextBox(aDataFormAttribute, aIsReadOnly || aDataFormAttribute.ControlType == DataControlType.Label, EditionMode, BasicFormBoxAttributeViewer_TextBox.BasicFormBoxAttributeViewer_TextBoxKind.Normal, ImageSourceSet);
            }
        }

        void ReadValues()
        {
            if (DataForm == null)
                return;

            // With no object, every attribute gets an empty string instead of a bound value.
            foreach (DataFormAttribute lDataFormAttribute in DataForm.Attributes)
                lDataFormAttribute.SetValue(myObject == null ? "" : GetBoundValue(lDataFormAttribute));
        }

        protected virtual string GetBoundValue(DataFormAttribute aDataFormAttribute)
        {
            PropertyInfo lPropertyInfo = GetBoundProperty(aDataFormAttribute);
            if (lPropertyInfo == null)
                return "";

            object lValue = lPropertyInfo.GetValue(myObject, null);
            // GlobalObjectAttribute values travel as their XML, matching how SetBoundValue loads
            // them back.
            if (lValue is GlobalObjectAttribute)
                return ((GlobalObjectAttribute)lValue).ToXml();

            // Invariant culture keeps the text independent of the UI culture, so a double 1.5
            // becomes "1.5", not "1,5".
            return Convert.ToString(lValue, CultureInfo.InvariantCulture) ?? "";
        }

        protected virtual void SetBoundValue(DataFormAttribute aDataFormAttribute)
        {
            PropertyInfo lPropertyInfo = GetBoundProperty(aDataFormAttribute);
            // Unmatched field names and properties without a setter are skipped without any
            // notice.
            if (lPropertyInfo == null || !lPropertyInfo.CanWrite)
                return;

            string lText = aDataFormAttribute.GetValue();
            Type lType = lPropertyInfo.PropertyType;
            object lValue;

            // XML is loaded with a new TaskLog that is not kept. An enum is parsed ignoring case,
            // so "active" sets Active. For an int? property, "42" converts through the underlying
            // int to 42. Text that does not fit the type makes the parse or conversion throw.
            if (lType == typeof(GlobalObjectAttribute))
                lValue = GlobalObjectAttribute.LoadFromXmlString(lText, false, new TaskLog());
            else if (lType.IsEnum)
                lValue = Enum.Parse(lType, lText, true);
            else
                lValue = Convert.ChangeType(lText, Nullable.GetUnderlyingType(lType) ?? lType, CultureInfo.InvariantCulture);

            lPropertyInfo.SetValue(myObject, lValue, null);
        }

        PropertyInfo GetBoundProperty(DataFormAttribute aDataFormAttribute)
        {
            if (myObject == null || string.IsNullOrEmpty(aDataFormAttribute.BoundDataField))
                return null;

            // Looks up a public property by exact, case-sensitive name on the object's runtime
            // type, and gives null when none matches.
            return myObject.GetType().GetProperty(aDataFormAttribute.BoundDataField);
        }

        void Viewer_OnAttributeUpdating(DataFormAttribute aDataFormAttribute, TaskLog aTaskLog)
        {
            if (OnAttributeUpdating != null)
                OnAttributeUpdating(aDataFormAttribute, aTaskLog);
        }

        void Viewer_OnAttributeUpdated(DataFormAttribute aDataFormAttribute, TaskLog aTaskLog)
        {
            // The object is written before listeners hear of the update, so they already see the
            // new value in it.
            SetBoundValue(aDataFormAttribute);

            if (OnAttributeUpdated != null)
                OnAttributeUpdated(aDataFormAttribute, aTaskLog);
        }

        void Viewer_OnAttributeUpdateCanceled(DataFormAttribute aDataFormAttribute, TaskLog aTaskLog)
        {
            if (OnAttributeUpdateCanceled != null)
                OnAttributeUpdateCanceled(aDataFormAttribute, aTaskLog);
        }
    }
}

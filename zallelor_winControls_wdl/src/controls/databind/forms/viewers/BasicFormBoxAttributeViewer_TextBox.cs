/*
 * Shows one form attribute as a single-line text box, a multi-line memo box or a password box,
 * chosen by the kind given at construction. GetViewerControl builds that control and keeps it in
 * myControl. Refresh needs that control built; it loads the attribute's text into it, swapping
 * default values for their display text and reformatting date-times. Edits flow back through
 * Control_ValueChanged, which copies the raw text on each change. They also flow back through the
 * Button_Save_Click override, which turns display text back into stored form and checks it against
 * the attribute's value constraint before handing over to the base save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;

using raldelio.system.script;
using pbl_bizLibFormsGrids_blb.classes.forms;
using raldelio.data.objects;

namespace zallelor_winControls_wdl.controls.databind.forms.viewers
{
    public class BasicFormBoxAttributeViewer_TextBox
        : BasicFormBoxAttributeViewer
    {
        public enum BasicFormBoxAttributeViewer_TextBoxKind
        {
            Normal,
            Memo,
            Password
        }

        /// <summary>
        /// Set at construction; the parameterless constructor leaves it at Normal, the enum's first
        /// member.
        /// </summary>
        protected BasicFormBoxAttributeViewer_TextBoxKind myKind;

        /// <summary>
        /// Holds a TextBox or a PasswordBox once GetViewerControl has run, and null before that.
        /// </summary>
        Control myControl;

        public BasicFormBoxAttributeViewer_TextBox()
            : base()
        {
        }

        public BasicFormBoxAttributeViewer_TextBox(DataFormAttribute aDataFormAttribute,
            bool aIsReadOnly,
            BasicFormBoxAttributeViewer_EditionMode aEditionMode,
            BasicFormBoxAttributeViewer_TextBoxKind aKind,
            FormBoxAttributeViewer_ImageSourceSet aImageSet)
            : base(aDataFormAttribute, aIsReadOnly, aEditionMode, aImageSet)
        {
            myKind = aKind;
        }

        public override void Refresh()
        {
            base.Refresh();

            if (myDataFormAttribute != null)
            {
                // myControl must already have been built by GetViewerControl. Handlers are
                // detached while the control is filled, so setting Text or Password does not fire
                // Control_ValueChanged and save the loaded value straight back.
                if (myControl is TextBox)
                    ((TextBox)myControl).TextChanged -= Control_ValueChanged;
                else
                    ((PasswordBox)myControl).PasswordChanged -= Control_ValueChanged;

                // An empty tooltip text sets no tooltip at all.
                myControl.ToolTip = string.IsNullOrEmpty(myDataFormAttribute.ComponentToolTip) ? null : myDataFormAttribute.ComponentToolTip;

                if (myControl is TextBox)
                {
                    (myControl as TextBox).IsReadOnly = myIsReadOnly || myCurrentMode != BasicFormBoxAttributeViewer_CurrentMode.Insert;

                    string lS = myDataFormAttribute.GetValue();

                    // For Date and Boolean fields, a stored value equal to the default value's
                    // literal is shown as the default text. Button_Save_Click maps that text back,
                    // so the pair round-trips.
                    if (myDataFormAttribute.ValueType == ObjectAttributeValueType.Date ||
                        myDataFormAttribute.ValueType == ObjectAttributeValueType.Boolean)
                    {
                        if (myDataFormAttribute.DefaultValue != null && lS == myDataFormAttribute.DefaultValue.GetValue(DataExpressionKind.Literal))
                            lS = myDataFormAttribute.DefaultText.GetValue(DataExpressionKind.Literal);
                    }
                    else
                    {
                        if (myDataFormAttribute.ValueType == ObjectAttributeValueType.DateTime)
                        {
                            // When a default value exists it replaces an empty stored value for
                            // DateTime fields before formatting.
                            if (myDataFormAttribute.DefaultValue != null && string.IsNullOrEmpty(lS))
                                lS = myDataFormAttribute.DefaultValue.GetValue(DataExpressionKind.Literal);

                            string lPickerDateFormat = null;

                            // A Format attribute on the value constraint sets the display pattern.
                            // Without one the storage pattern is used, so the text is shown as
                            // stored.
                            if (myDataFormAttribute.ValueConstraintStatement != null)
                                lPickerDateFormat = myDataFormAttribute.ValueConstraintStatement.GetAttributeStringValue("Format");

                            if (lPickerDateFormat == null)
                                lPickerDateFormat = "yyyy-MM-dd HH:mm:ss";

                            DateTime lDateTime;

                            // Stored date-times use the invariant "yyyy-MM-dd HH:mm:ss" form; with
                            // Format "dd/MM/yyyy", "2024-03-05 14:30:00" is shown as "05/03/2024",
                            // in the invariant culture that saving parses with. Text that does not
                            // parse is shown unchanged.
                            if (DateTime.TryParseExact(lS, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
                                System.Globalization.DateTimeStyles.None, out lDateTime))
                                lS = lDateTime.ToString(lPickerDateFormat, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }

                    (myControl as TextBox).Text = lS;
                }
                else
                {
                    // Outside Insert mode the password box is disabled and blanked, so a stored
                    // password is put into it only in Insert mode.
                    if (myControl is PasswordBox)
                    {
                        (myControl as PasswordBox).IsEnabled = !(myIsReadOnly || myCurrentMode != BasicFormBoxAttributeViewer_CurrentMode.Insert);

                        if (myCurrentMode != BasicFormBoxAttributeViewer_CurrentMode.Insert)
                            (myControl as PasswordBox).Password = "";
                        else
                            (myControl as PasswordBox).Password = myDataFormAttribute.GetValue();
                    }
                }

                // Handlers return only in Direct and Edition modes, matching what GetViewerControl
                // attached; in other modes no value-change event is listened to.
                if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Direct ||
                    EditionMode == BasicFormBoxAttributeViewer_EditionMode.Edition)
                {
                    if (myControl is TextBox)
                        ((TextBox)myControl).TextChanged += Control_ValueChanged;
                    else
                        ((PasswordBox)myControl).PasswordChanged += Control_ValueChanged;
                }
            }
        }

        public override Control GetViewerControl()
        {
            // Each call builds a fresh control. Normal and Memo both get a TextBox and differ only
            // in wrapping, Enter handling and scrolling; Password gets a PasswordBox.
            switch (myKind)
            {
                case BasicFormBoxAttributeViewer_TextBoxKind.Normal:
                case BasicFormBoxAttributeViewer_TextBoxKind.Memo:
                    myControl = new TextBox()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Padding = new Thickness(6, 8, 6, 7)
                    };

                    bool lIsSingleLine = (myKind == BasicFormBoxAttributeViewer_TextBoxKind.Normal);

                    if (lIsSingleLine)
                    {
                        ((TextBox)myControl).TextWrapping = System.Windows.TextWrapping.NoWrap;
                        ((TextBox)myControl).AcceptsReturn = false;
                    }
                    else
                    {
                        ((TextBox)myControl).TextWrapping = System.Windows.TextWrapping.Wrap;
                        ((TextBox)myControl).AcceptsReturn = true;
                        ((TextBox)myControl).VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    }

                    // Direct and Edition modes save on every keystroke; in other modes only a
                    // single-line box saves, and it does so when Enter is pressed.
                    if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Direct ||
                        EditionMode == BasicFormBoxAttributeViewer_EditionMode.Edition)
                        ((TextBox)myControl).TextChanged += Control_ValueChanged;
                    else
                    {
                        // Outside Direct and Edition modes a memo box gets no save trigger of its
                        // own.
                        if (myKind == BasicFormBoxAttributeViewer_TextBoxKind.Normal)
                            ((TextBox)myControl).KeyUp += Control_KeyUp;
                    }

                    // A Height text that parses as a number, such as "120", fixes the box at 120.
                    // Text that does not parse falls back to the viewer's own Height, and no
                    // Height text leaves the box's height unset.
                    if (myDataFormAttribute.Height != null)
                    {
                        double lHeight = Height;
                        if (!double.TryParse(myDataFormAttribute.Height, out lHeight))
                            lHeight = Height;
                        myControl.Height = lHeight;
                    }

                    // A read-only attribute is only marked here, by a 7-unit border; whether the
                    // box is editable is set in Refresh.
                    if (myDataFormAttribute.IsReadOnly)
                        ((TextBox)myControl).BorderThickness = new System.Windows.Thickness(7);

                    break;

                case BasicFormBoxAttributeViewer_TextBoxKind.Password:
                    myControl = new PasswordBox()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Padding = new Thickness(6, 8, 6, 7)
                    };

                    // Password boxes save on every change in Direct and Edition modes, and
                    // otherwise on TouchEnter.
                    if (EditionMode == BasicFormBoxAttributeViewer_EditionMode.Direct ||
                        EditionMode == BasicFormBoxAttributeViewer_EditionMode.Edition)
                        ((PasswordBox)myControl).PasswordChanged += Control_ValueChanged;
                    else
                        ((PasswordBox)myControl).TouchEnter += Button_Save_Click;

                    if (myDataFormAttribute.IsReadOnly)
                        ((PasswordBox)myControl).BorderThickness = new System.Windows.Thickness(7);

                    break;
            }

            return myControl;
        }

        public override void SetFocus()
        {
            if (myControl != null)
            {
                // The caret moves to the end of the text, so typing continues after the existing
                // value.
                myControl.Focus();

                if (myControl is TextBox)
                    ((TextBox)myControl).CaretIndex = ((TextBox)myControl).Text.Length;
            }
        }

        void Control_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter triggers a save. It goes through the override below, so the value is
            // converted and checked like any other save.
            if (e.Key != Key.Enter)
                return;

            Button_Save_Click(myControl, null);
        }

        /// <summary>
        /// Copies the control's raw text into the attribute and calls the base save directly. This
        /// skips the override's default-text mapping, date conversion and constraint check, and it
        /// is the per-change path in Direct and Edition modes.
        /// </summary>
        void Control_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (myDataFormAttribute != null)
            {
                string lValue;

                if (myControl is TextBox)
                    lValue = (myControl as TextBox).Text;
                else
                {
                    if (myControl is PasswordBox)
                        lValue = (myControl as PasswordBox).Password;
                    else
                        lValue = "";
                }

                myDataFormAttribute.SetValue(lValue);
            }

            base.Button_Save_Click(sender, e);
        }

        /// <summary>
        /// Reads the current text and converts it from display form to stored form. It then
        /// validates the value, and only then stores it and calls the base save.
        /// </summary>
        protected override void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            if (myDataFormAttribute != null)
            {
                string lValue;

                if (myControl is TextBox)
                    lValue = (myControl as TextBox).Text;
                else
                {
                    if (myControl is PasswordBox)
                        lValue = (myControl as PasswordBox).Password;
                    else
                        lValue = "";
                }

                if (myDataFormAttribute.ValueType == ObjectAttributeValueType.Date ||
                    myDataFormAttribute.ValueType == ObjectAttributeValueType.Boolean)
                {
                    // Reverses the mapping in Refresh: default text in the box is stored as the
                    // default value's literal.
                    if (myDataFormAttribute.DefaultText != null && lValue == myDataFormAttribute.DefaultText.GetValue(DataExpressionKind.Literal))
                        lValue = myDataFormAttribute.DefaultValue.GetValue(DataExpressionKind.Literal);
                }
                else
                {
                    if (myDataFormAttribute.ValueType == ObjectAttributeValueType.DateTime)
                    {
                        string lPickerDateFormat = null;

                        if (myDataFormAttribute.ValueConstraintStatement != null)
                            lPickerDateFormat = myDataFormAttribute.ValueConstraintStatement.GetAttributeStringValue("Format");

                        if (lPickerDateFormat == null)
                            lPickerDateFormat = "yyyy-MM-dd HH:mm:ss";

                        DateTime lDateTime;

                        // Text in the picker format is rewritten to the storage format and stored
                        // at once. With Format "dd/MM/yyyy", "05/03/2024" becomes "2024-03-05
                        // 00:00:00". Text that does not match keeps its raw form for the check
                        // below.
                        if (DateTime.TryParseExact(lValue, lPickerDateFormat, System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out lDateTime))
                            myDataFormAttribute.SetValue(lValue = lDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    }
                }

                // The constraint check uses an English culture, whatever the user's culture is. On
                // failure a message is shown, focus returns to the control and the method exits
                // without the base save. A converted DateTime value has already been stored above
                // by then.
                if (myDataFormAttribute.ValueConstraintStatement != null &&
                    myDataFormAttribute.ValueConstraintStatement.CheckValue(lValue,
                    myDataFormAttribute.ValueType,
                    new System.Globalization.CultureInfo("en"), "", null).HasTaskErrorsOrExceptions())
                {
                    MessageBox.Show("Incorrect value type. '" + myDataFormAttribute.ValueType.ToString() + "' expected.");
                    myControl.Focus();
                    return;
                }
                else
                {
                    myDataFormAttribute.SetValue(lValue);
                }
            }

            // Also runs when no attribute is bound.
            base.Button_Save_Click(sender, e);
        }
    }
}

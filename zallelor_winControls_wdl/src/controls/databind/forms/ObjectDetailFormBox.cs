/*
 * Shows an ObjectDetail's attribute list as a form, binding each row to an ObjectAttribute by name
 * rather than to a property. SetObject builds a fresh DataForm with one row per object attribute,
 * in the list's order. A row takes its settings from the given DataForm when that form has an
 * entry of the same name, and the base class then builds the rows. The overridden GetBoundValue
 * and SetBoundValue look the attribute up in the stored list on every read and write.
 */
using System.Collections.Generic;

using raldelio.data.objects;
using pbl_bizLibFormsGrids_blb.classes.forms;

namespace zallelor_winControls_wdl.controls.databind.forms
{
    /// <summary>
    /// Form of an ObjectDetail's attributes: one row per ObjectAttribute, bound by name. A given
    /// DataForm supplies the rows' settings for the attributes it names.
    /// </summary>
    public class ObjectDetailFormBox : ObjectFormBox
    {
        /// <summary>
        /// A null detail passes on a null list, which leaves the form with no rows and no object.
        /// </summary>
        public void SetObject(ObjectDetail aObjectDetail, DataForm aDataForm)
        {
            SetObject(aObjectDetail == null ? null : aObjectDetail.Attributes, aDataForm);
        }

        public void SetObject(List<ObjectAttribute> someObjectAttributes)
        {
            SetObject(someObjectAttributes, null);
        }

        /// <summary>
        /// Clears the old DataForm each time, so rows from an earlier call never carry over.
        /// </summary>
        void SetObject(List<ObjectAttribute> someObjectAttributes, DataForm aDataForm)
        {
            myObject = someObjectAttributes;
            DataForm = new DataForm();

            if (someObjectAttributes != null)
                foreach (ObjectAttribute lObjectAttribute in someObjectAttributes)
                {
                    // Rows are made only for attributes the object has, so entries of aDataForm
                    // with no matching attribute are left out.
                    DataFormAttribute lDataFormAttribute = aDataForm == null ? null : aDataForm.GetAttributeWithName(lObjectAttribute.Name);
                    // Without a matching entry, the row gets a default label from the attribute's
                    // title. When CurrentUICulture is null, "*" is passed as the culture.
                    if (lDataFormAttribute == null)
                        lDataFormAttribute = new DataFormAttribute()
                        {
                            Name = lObjectAttribute.Name,
                            Text = lObjectAttribute.Title.GetLabel(CurrentUICulture ?? "*", "*"),
                            ValueType = lObjectAttribute.ValueType
                        };
                    // Set even on a row taken from aDataForm, so GetObjectAttribute always
                    // searches by the object attribute's own name.
                    lDataFormAttribute.BoundDataField = lObjectAttribute.Name;
                    DataForm.AddAttribute(lDataFormAttribute);
                }

            Build();
        }

        protected override string GetBoundValue(DataFormAttribute aDataFormAttribute)
        {
            ObjectAttribute lObjectAttribute = GetObjectAttribute(aDataFormAttribute);
            return lObjectAttribute == null ? "" : lObjectAttribute.GetStringValue();
        }

        protected override void SetBoundValue(DataFormAttribute aDataFormAttribute)
        {
            ObjectAttribute lObjectAttribute = GetObjectAttribute(aDataFormAttribute);
            if (lObjectAttribute != null)
                lObjectAttribute.SetValue(aDataFormAttribute.GetValue());
        }

        ObjectAttribute GetObjectAttribute(DataFormAttribute aDataFormAttribute)
        {
            List<ObjectAttribute> lObjectAttributes = myObject as List<ObjectAttribute>;
            // Find returns the first attribute with that name. With duplicate names, every row of
            // that name reads and writes the first one, and no match gives null and so an empty
            // value.
            return lObjectAttributes == null ? null : lObjectAttributes.Find(e => e.Name == aDataFormAttribute.BoundDataField);
        }
    }
}

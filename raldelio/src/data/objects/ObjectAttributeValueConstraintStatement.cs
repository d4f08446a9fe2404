/*
 * Holds validation rules as named attributes, such as "__MaxSize" or "__AllowedValues", and checks
 * values against them. GetAllCheckRules builds a fresh template for a value type: every known rule
 * with a default value, a title and a description, with the rules that do not fit that type
 * removed. CheckValue, AddAttribute and Repair each rebuild this template on every call.
 * CheckValue evaluates only those rules on this statement that the template still holds, and takes
 * each logged title and description from the template. IsValueAllowed is a lighter check that
 * reads only the allowed and forbidden lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using raldelio.system.tracking;

using raldelio.data.controls;
using raldelio.data.information;
using raldelio.data.@global;

namespace raldelio.data.objects
{
    /// <summary>
    /// Object containing details of a rule.
    /// </summary>
    [global::System.Serializable]
    [global::System.Xml.Serialization.XmlTypeAttribute("ObjectAttributeValueConstraintStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    [global::System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.w3.org/2001/dkm.xsd", ElementName = "objectAttributeValue.constraintStatement", IsNullable = false)]
    public class ObjectAttributeValueConstraintStatement : ObjectDetail
    {
        #region Enumerations

        /// <summary>
        /// The Criticity Kind.
        /// </summary>
        public enum InformationCriticity
        {
            /// <summary>
            /// GetAttributeCriticity returns None when the name is null or no attribute has that
            /// name.
            /// </summary>
            None = 0,
            Low = 1,
            /// <summary>
            /// Only High makes CheckValue log an error with high criticality; None, Low and
            /// Inherited all log a warning with low criticality.
            /// </summary>
            High = 2,
            Inherited = 3
        }

        /// <summary>
        /// The Text Format Kind.
        /// </summary>
        public enum TextFormatKind
        {
            /// <summary>
            /// CheckValue's __TextFormat case tests only the exact strings "Email" and
            /// "StrongPassword", so a rule value of "None" or any other text never breaks.
            /// </summary>
            None = 0,
            Email = 1,
            /// <summary>
            /// A strong password needs a lowercase letter, an uppercase letter, a digit, a
            /// character that is none of these, and at least 8 characters in total.
            /// </summary>
            StrongPassword = 2
        }

        #endregion


        #region Methods

        /// <summary>
        /// Returns a boolean that indicates wether the value passed in parameter seems to be allowed 
        /// according to the '__AllowedValues' and '__ForbiddenValues' those attributes being present or not.
        /// </summary>
        /// <param name="aValue">The value to be considered.</param>
        public bool IsValueAllowed(string aValue)
        {
            // A missing list, or one with no values, imposes nothing. A non-empty allowed list
            // must contain the value, and then a non-empty forbidden list must not. Example: with
            // allowed {A, B} and forbidden {B}, "B" passes the first test and fails the second, so
            // the result is false.
            ObjectAttribute lAllowedValues = GetAttributeWithName("__AllowedValues");
            ObjectAttribute lForbiddenValues = GetAttributeWithName("__ForbiddenValues");

            // Checking the allowed values.
            if (lAllowedValues != null && lAllowedValues.Values.Count != 0 && !lAllowedValues.HasValue(aValue, false))
                return false;

            // Checking the forbidden values.
            if (lForbiddenValues != null && lForbiddenValues.Values.Count != 0)
                return !lForbiddenValues.HasValue(aValue, false);

            // Returning the decision.
            return true;
        }

        /// <summary>
        /// Checks a stored value against the rules of this statement; each rule that the value
        /// breaks gives an error (High criticity) or a warning, coded with the rule name, followed by
        /// ":" and the suffix when a suffix is given, and carrying the given detail.
        /// </summary>
        public TaskLog CheckValue(string aValue, ObjectAttributeValueType aValueType, CultureInfo aCultureInfo, string aResultCodeSuffix, BasicObjectDetail aDetail)
        {
            TaskLog lTaskLog = new TaskLog();
            // A null value is checked as "", so rules that skip empty values also skip null, and
            // size rules see a length of 0.
            string lValue = aValue ?? "";
            // The template for the value type decides which rules apply: on a Boolean field a
            // __MaxSize attribute on this statement is ignored, because the Boolean template no
            // longer has it.
            ObjectDetail lRules = GetAllCheckRules(aValueType);
            double lNumber;
            // The value is parsed once, with the culture's number format, and reused by the
            // number, min/max, zero and decimal rules. Example: with fr-FR, "1,5" gives 1.5. A
            // null culture throws here.
            bool lIsNumber = double.TryParse(lValue, NumberStyles.Float, aCultureInfo.NumberFormat, out lNumber);

            // Results are logged in the order of this statement's attributes, and two attributes
            // with the same name are each checked.
            foreach (ObjectAttribute lRule in Attributes)
            {
                // Attributes with no name, or with a name the template lacks, are skipped before
                // any evaluation.
                if (lRule.Name == null || lRules.GetAttributeWithName(lRule.Name) == null)
                    continue;
                string lRuleValue = lRule.GetStringValue();
                bool lIsBroken;
                switch (lRule.Name)
                {
                    // Both required flags break on empty or whitespace-only values, such as "  ",
                    // when the rule value is "true" or "%true()" in any case.
                    case "__ValueRequired":
                    case "__IsValueRequired":
                        lIsBroken = IsTrue(lRuleValue) && lValue.Trim() == "";
                        break;
                    case "__ValueType_Boolean":
                        bool lBoolean;
                        // The type checks skip empty values, so an empty value can only fail
                        // through the required rules. bool.TryParse accepts "true" or "False" in
                        // any case, but not "1".
                        lIsBroken = IsTrue(lRuleValue) && lValue != "" && !bool.TryParse(lValue, out lBoolean);
                        break;
                    case "__ValueType_Date":
                    case "__ValueType_Time":
                        DateTime lDateTime;
                        // Date and time rules share the same culture-aware DateTime parse, so a
                        // time-only string is judged in exactly the same way as a date.
                        lIsBroken = IsTrue(lRuleValue) && lValue != "" && !DateTime.TryParse(lValue, aCultureInfo, DateTimeStyles.None, out lDateTime);
                        break;
                    case "__ValueType_Integer":
                        long lInteger;
                        // NumberStyles.Integer allows surrounding whitespace and a leading sign,
                        // but "1.0" and values beyond the long range fail.
                        lIsBroken = IsTrue(lRuleValue) && lValue != "" && !long.TryParse(lValue, NumberStyles.Integer, aCultureInfo.NumberFormat, out lInteger);
                        break;
                    case "__ValueType_Number":
                        lIsBroken = IsTrue(lRuleValue) && lValue != "" && !lIsNumber;
                        break;
                    case "__AllowedValues":
                        // An empty value never breaks the allowed list, so emptiness is left to
                        // the required rules.
                        lIsBroken = lRule.Values.Count > 0 && lValue != "" && !lRule.HasValue(lValue, false);
                        break;
                    case "__ForbiddenValues":
                        // Unlike the allowed list, the forbidden list does not skip empty values,
                        // so "" breaks it if the list holds an empty value.
                        lIsBroken = lRule.Values.Count > 0 && lRule.HasValue(lValue, false);
                        break;
                    case "__MaxValue":
                    case "__MinValue":
                        double lLimit;
                        // The limit is parsed with the invariant culture, while the value uses the
                        // given culture. Example: a __MaxValue of "100" and a value of "150" break
                        // the rule. A non-numeric value, or a limit that does not parse, breaks
                        // nothing.
                        lIsBroken = lIsNumber && double.TryParse(lRuleValue, NumberStyles.Float, CultureInfo.InvariantCulture, out lLimit)
                            && (lRule.Name == "__MaxValue" ? lNumber > lLimit : lNumber < lLimit);
                        break;
                    case "__MaxSize":
                    case "__MinSize":
                        int lSize;
                        // Size counts characters, and the limit is parsed with the thread's
                        // culture. Example: a __MinSize of 3 and the value "ab", length 2, break
                        // the rule; an empty value also breaks a __MinSize of 1.
                        lIsBroken = int.TryParse(lRuleValue, out lSize) && (lRule.Name == "__MaxSize" ? lValue.Length > lSize : lValue.Length < lSize);
                        break;
                    case "__IsZeroValueForbidden":
                        // Any value that parses to zero counts, such as "0", "0.00" or "-0".
                        lIsBroken = IsTrue(lRuleValue) && lIsNumber && lNumber == 0;
                        break;
                    case "__MaxDecimalNumber":
                        int lDecimalNumber;
                        // The digits after the first decimal separator are counted by their string
                        // length. Example: in en-US, with a rule of 2, "3.14159" has its separator
                        // at index 1, so 7 - 1 - 1 = 5 > 2 and the rule breaks. Trailing zeros
                        // count too, so "1.500" has 3. A value with no separator never breaks.
                        int lSeparatorIndex = lValue.IndexOf(aCultureInfo.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
                        lIsBroken = lIsNumber && int.TryParse(lRuleValue, out lDecimalNumber) && lSeparatorIndex >= 0
                            && lValue.Length - lSeparatorIndex - aCultureInfo.NumberFormat.NumberDecimalSeparator.Length > lDecimalNumber;
                        break;
                    case "__ValidationRegex":
                        // No anchors are added, so the pattern only has to match somewhere in the
                        // value unless it carries its own ^ and $. An empty pattern or an empty
                        // value is not checked.
                        lIsBroken = lRuleValue != "" && lValue != "" && !Regex.IsMatch(lValue, lRuleValue);
                        break;
                    case "__TextFormat":
                        // The email pattern needs exactly one "@", no whitespace, and a dot in the
                        // part after the "@"; the value is tested against only the pattern that
                        // the rule names.
                        lIsBroken = lValue != "" && ((lRuleValue == TextFormatKind.Email.ToString() && !Regex.IsMatch(lValue, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                            || (lRuleValue == TextFormatKind.StrongPassword.ToString() && !Regex.IsMatch(lValue, @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[^a-zA-Z\d]).{8,}$")));
                        break;
                    default:
                        // Template rules with no case here, such as __SchemaFieldNotFound,
                        // __FieldNotFound, __Format and __IsUnique, never break in this method.
                        lIsBroken = false;
                        break;
                }
                if (!lIsBroken)
                    continue;

                // Example of a result code: the rule "__MaxValue" with the suffix "Price" gives
                // "__MaxValue:Price", with a null suffix just "__MaxValue", and with "" gives
                // "__MaxValue:". Every result refers to the same aDetail object.
                TaskResult lTaskResult = new TaskResult()
                {
                    ResultCode = lRule.Name + (aResultCodeSuffix != null ? ":" + aResultCodeSuffix : ""),
                    Detail = aDetail ?? new BasicObjectDetail(),
                    Kind = lRule.Criticity == InformationCriticity.High ? TaskResult.TaskResultKind.Error : TaskResult.TaskResultKind.Warning,
                    Criticality = lRule.Criticity == InformationCriticity.High ? TaskResult.TaskResultCriticality.High : TaskResult.TaskResultCriticality.Low
                };
                // Title and description come from the template, with culture "*" and no
                // parameters, so a placeholder such as "{1}" in "Must not be greater than {1}" is
                // left as it is.
                lTaskResult.Title.SetValue(GetTitle(lRules, lRule.Name));
                lTaskResult.Description.SetValue(GetDescription(lRules, lRule.Name));
                // The Kind set above decides whether the result goes to the error list or the
                // warning list.
                if (lTaskResult.Kind == TaskResult.TaskResultKind.Error)
                    lTaskLog.AddTaskError(lTaskResult);
                else
                    lTaskLog.AddTaskWarning(lTaskResult);
            }
            // A log with no entries means no applicable rule was broken.
            return lTaskLog;
        }

        /// <summary>
        /// The test accepts "true" and "%true()" in any letter case, using the current culture's
        /// upper-casing; "1", "yes" or a null value count as false.
        /// </summary>
        private static bool IsTrue(string aValue)
        {
            return aValue != null && (aValue.ToUpper() == "TRUE" || aValue.ToUpper() == "%TRUE()");
        }

        /// <summary>
        /// Get the tile of the rule given as a parameter.
        /// </summary>
        /// <param name="aRuleDetail">The rule.</param>
        /// <param name="aCode">The code.</param>
        /// <param name="aUICulture">The UI Culture.</param>
        /// <param name="someParameters">Some parameters.</param>
        public static string GetTitle(ObjectDetail aRuleDetail, string aCode, string aUICulture = "*", string[] someParameters = null)
        {
            // Initializing the result.
            string lResult = "";

            // Getting the attribute.
            ObjectAttribute lObjectAttribute;
            // An empty string is returned when the code is not in the detail. Parameters replace
            // "{0}", "{1}" and so on by index; example: {"a", "b"} turns "value {1}" into "value
            // b". A null aRuleDetail throws.
            if ((lObjectAttribute = aRuleDetail.GetAttributeWithName(aCode)) != null)
            {
                // Setting the result.
                lResult = lObjectAttribute.GetTitleLabel(aUICulture, "*");

                // Replacing the optional parameters.
                for (int lParameterIndex = 0; lParameterIndex < (someParameters != null ? someParameters.Length : 0); ++lParameterIndex)
                    lResult = lResult.Replace("{" + lParameterIndex + "}", someParameters[lParameterIndex]);
            }
            
            return lResult;
        }

        /// <summary>
        /// Get the description of the rule given as a parameter.
        /// </summary>
        /// <param name="aRuleDetail">The rule.</param>
        /// <param name="aCode">The code.</param>
        /// <param name="aUICulture">The UI Culture.</param>
        /// <param name="someParameters">Some parameters.</param>
        public static string GetDescription(ObjectDetail aRuleDetail, string aCode, string aUICulture = "*", string[] someParameters = null)
        {
            // Initializing the result.
            string lResult = "";

            // Getting the attribute.
            ObjectAttribute lObjectAttribute;
            // Works like GetTitle but reads the description label. Example: the __MaxSize
            // description "Number of characters greater than {1}" with parameters {"x", "500"}
            // becomes "Number of characters greater than 500".
            if ((lObjectAttribute = aRuleDetail.GetAttributeWithName(aCode)) != null)
            {
                // Setting the result.
                lResult = lObjectAttribute.GetDescriptionLabel(aUICulture, "*");

                // Replacing the optional parameters.
                for (int lParameterIndex = 0; lParameterIndex < (someParameters != null ? someParameters.Length : 0); ++lParameterIndex)
                    lResult = lResult.Replace("{" + lParameterIndex + "}", someParameters[lParameterIndex]);
            }


            return lResult;
        }

        /// <summary>
        /// Get the Object Detail that contains rules dealing with the constraint statement.
        /// </summary>
        /// <param name="aObjectAttributeValueType">The object attribute value type.</param>
        public static ObjectDetail GetAllCheckRules(ObjectAttributeValueType aObjectAttributeValueType)
        {
            // A new detail is built on every call, so callers may change or prune the result
            // without affecting later calls.
            ObjectDetail lObjectDetail = new ObjectDetail();

            // Flag rules are added with the default value true, the Boolean type and ControlType
            // None; each rule also gets the title and description that CheckValue later reports.
            ObjectAttribute lObjectAttribute;

            // Common rules.
            (lObjectAttribute = lObjectDetail.AddAttribute("__SchemaFieldNotFound", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The schema field is not found");
            lObjectAttribute.Description.SetValue("Schema field not found");

            (lObjectAttribute = lObjectDetail.AddAttribute("__FieldNotFound", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The field is not found");
            lObjectAttribute.Description.SetValue("Field not found");

            (lObjectAttribute = lObjectDetail.AddAttribute("__ValueRequired", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be required");
            lObjectAttribute.Description.SetValue("Value must be required");

            (lObjectAttribute = lObjectDetail.AddAttribute("__ValueType_Boolean", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be a boolean");
            lObjectAttribute.Description.SetValue("Value must be boolean");

            (lObjectAttribute = lObjectDetail.AddAttribute("__ValueType_Date", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be a date");
            lObjectAttribute.Description.SetValue("Value must be date");

            (lObjectAttribute = lObjectDetail.AddAttribute("__ValueType_Time", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be a time");
            lObjectAttribute.Description.SetValue("Value must be time");

            (lObjectAttribute = lObjectDetail.AddAttribute("__ValueType_Integer", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be an integer");
            lObjectAttribute.Description.SetValue("Value must be integer");

            (lObjectAttribute = lObjectDetail.AddAttribute("__ValueType_Number", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be a number");
            lObjectAttribute.Description.SetValue("Value must be number");

            // The allowed and forbidden lists take the caller's value type, so their entries have
            // the same type as the field being checked.
            lObjectAttribute = lObjectDetail.AddAttribute("__AllowedValues", true, aObjectAttributeValueType);
            lObjectAttribute.Title.SetValue("Only the following values are allowed");
            lObjectAttribute.Description.SetValue("Value not allowed");

            lObjectAttribute = lObjectDetail.AddAttribute("__ForbiddenValues", true, aObjectAttributeValueType);
            lObjectAttribute.Title.SetValue("The following values are forbidden");
            lObjectAttribute.Description.SetValue("Value forbidden");

            (lObjectAttribute = lObjectDetail.AddAttribute("__IsValueRequired", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value is required");
            lObjectAttribute.Description.SetValue("Value required");

            // __Format and __ValidationRegex are text rules whose default value is "@".
            lObjectAttribute = lObjectDetail.AddAttribute("__Format", "@", ObjectAttributeValueType.Text);
            lObjectAttribute.Title.SetValue("The format must be the following");
            lObjectAttribute.Description.SetValue("Bad format");

            (lObjectAttribute = lObjectDetail.AddAttribute("__IsUnique", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must be unique");
            lObjectAttribute.Description.SetValue("Value not unique");

            // Value limits take the caller's value type, with defaults of 10001 for the maximum
            // and 1 for the minimum.
            lObjectAttribute = lObjectDetail.AddAttribute("__MaxValue", 10001, aObjectAttributeValueType);
            lObjectAttribute.Title.SetValue("The value must not be greater than");
            lObjectAttribute.Description.SetValue("Must not be greater than {1}");

            lObjectAttribute = lObjectDetail.AddAttribute("__MinValue", 1, aObjectAttributeValueType);
            lObjectAttribute.Title.SetValue("The value must not be lower than");
            lObjectAttribute.Description.SetValue("Must not be lower than {1}");

            lObjectAttribute = lObjectDetail.AddAttribute("__ValidationRegex", "@", ObjectAttributeValueType.Text);
            lObjectAttribute.Title.SetValue("The value must correspond to the following regular expression");
            lObjectAttribute.Description.SetValue("Bad format");

            (lObjectAttribute = lObjectDetail.AddAttribute("__IsZeroValueForbidden", true, ObjectAttributeValueType.Boolean)).ControlType = DataControlType.None;
            lObjectAttribute.Title.SetValue("The value must not equal to zero");
            lObjectAttribute.Description.SetValue("Cannot equal to zero");

            // Decimal places default to 2 and are stored as an integer.
            lObjectAttribute = lObjectDetail.AddAttribute("__MaxDecimalNumber", 2, ObjectAttributeValueType.Integer);
            lObjectAttribute.Title.SetValue("The value must contain maximum the following decimal number");
            lObjectAttribute.Description.SetValue("Too many decimal number");

            // Size limits are integers, with defaults of 500 and 1 character.
            lObjectAttribute = lObjectDetail.AddAttribute("__MaxSize", 500, ObjectAttributeValueType.Integer);
            lObjectAttribute.Title.SetValue("The value size must not be greater than");
            lObjectAttribute.Description.SetValue("Number of characters greater than {1}");

            lObjectAttribute = lObjectDetail.AddAttribute("__MinSize", 1, ObjectAttributeValueType.Integer);
            lObjectAttribute.Title.SetValue("The value size must not be lower than");
            lObjectAttribute.Description.SetValue("Number of characters lower than {1}");

            (lObjectAttribute = lObjectDetail.AddAttribute("__TextFormat", TextFormatKind.Email.ToString(), ObjectAttributeValueType.Text)).ControlType = DataControlType.ListBox;
            // The two design options make __TextFormat a choice list limited to Email and
            // StrongPassword, with Email as the default.
            lObjectAttribute.DesignOptions.Add(TextFormatKind.Email.ToString());
            lObjectAttribute.DesignOptions.Add(TextFormatKind.StrongPassword.ToString());
            lObjectAttribute.Title.SetValue("The value format must be the following");
            lObjectAttribute.Description.SetValue("Bad format");

            // Rules that do not fit the value type are removed; a type with no case here, such as
            // Any, keeps every rule.
            switch (aObjectAttributeValueType)
            {
                // Common.
                case ObjectAttributeValueType.Boolean:
                    // A Boolean field keeps only the two not-found flags, both required flags,
                    // __ValueType_Boolean and the allowed and forbidden lists.
                    lObjectDetail.RemoveAttribute("__ValueType_Date");
                    lObjectDetail.RemoveAttribute("__ValueType_Time");
                    lObjectDetail.RemoveAttribute("__ValueType_Integer");
                    lObjectDetail.RemoveAttribute("__ValueType_Number");
                    lObjectDetail.RemoveAttribute("__Format");
                    lObjectDetail.RemoveAttribute("__IsUnique");
                    lObjectDetail.RemoveAttribute("__MaxValue");
                    lObjectDetail.RemoveAttribute("__MinValue");
                    lObjectDetail.RemoveAttribute("__ValidationRegex");
                    lObjectDetail.RemoveAttribute("__IsZeroValueForbidden");
                    lObjectDetail.RemoveAttribute("__MaxDecimalNumber");
                    lObjectDetail.RemoveAttribute("__MaxSize");
                    lObjectDetail.RemoveAttribute("__MinSize");
                    lObjectDetail.RemoveAttribute("__TextFormat");
                    break;

                // Time dependent.
                case ObjectAttributeValueType.Date:
                case ObjectAttributeValueType.Time:
                    // Date and time fields keep their own type flag, __Format and the min/max
                    // value rules. CheckValue compares min/max only for values that parse as
                    // numbers, so a date string never breaks them.
                    lObjectDetail.RemoveAttribute("__ValueType_Boolean");
                    if (aObjectAttributeValueType == ObjectAttributeValueType.Time)
                        lObjectDetail.RemoveAttribute("__ValueType_Date");
                    else
                        lObjectDetail.RemoveAttribute("__ValueType_Time");
                    lObjectDetail.RemoveAttribute("__ValueType_Integer");
                    lObjectDetail.RemoveAttribute("__ValueType_Number");
                    lObjectDetail.RemoveAttribute("__IsUnique");
                    lObjectDetail.RemoveAttribute("__ValidationRegex");
                    lObjectDetail.RemoveAttribute("__IsZeroValueForbidden");
                    lObjectDetail.RemoveAttribute("__MaxDecimalNumber");
                    lObjectDetail.RemoveAttribute("__MaxSize");
                    lObjectDetail.RemoveAttribute("__MinSize");
                    lObjectDetail.RemoveAttribute("__TextFormat");
                    break;

                // Digit dependent.
                case ObjectAttributeValueType.Integer:
                case ObjectAttributeValueType.Number:
                    // Integer and number fields keep their own type flag, __IsUnique, the min/max
                    // value rules, __IsZeroValueForbidden and __MaxDecimalNumber, and lose the
                    // text-oriented rules.
                    lObjectDetail.RemoveAttribute("__ValueType_Boolean");
                    lObjectDetail.RemoveAttribute("__ValueType_Date");
                    lObjectDetail.RemoveAttribute("__ValueType_Time");
                    if (aObjectAttributeValueType == ObjectAttributeValueType.Integer)
                        lObjectDetail.RemoveAttribute("__ValueType_Number");
                    else
                        lObjectDetail.RemoveAttribute("__ValueType_Integer");
                    lObjectDetail.RemoveAttribute("__Format");
                    lObjectDetail.RemoveAttribute("__ValidationRegex");
                    lObjectDetail.RemoveAttribute("__MaxSize");
                    lObjectDetail.RemoveAttribute("__MinSize");
                    lObjectDetail.RemoveAttribute("__TextFormat");
                    break;

                // Text dependent.
                case ObjectAttributeValueType.Text:
                    // Text fields lose only the type flags and the two numeric rules, so min/max
                    // value still applies when a text value happens to parse as a number.
                    lObjectDetail.RemoveAttribute("__ValueType_Boolean");
                    lObjectDetail.RemoveAttribute("__ValueType_Date");
                    lObjectDetail.RemoveAttribute("__ValueType_Time");
                    lObjectDetail.RemoveAttribute("__ValueType_Integer");
                    lObjectDetail.RemoveAttribute("__ValueType_Number");
                    lObjectDetail.RemoveAttribute("__IsZeroValueForbidden");
                    lObjectDetail.RemoveAttribute("__MaxDecimalNumber");
                    break;
            }

            // Returning the result.
            return lObjectDetail;
        }

        /// <summary>
        /// Repair the constraint statement object.
        /// </summary>
        public void Repair(ObjectAttributeValueType aObjectAttributeValueType)
        {
            // Getting the check rules.
            ObjectDetail lObjectDetail = GetAllCheckRules(aObjectAttributeValueType);

            // Repairing optimistically.
            Repair(lObjectDetail, new List<ObjectAttribute.ObjectAttributeArea>() { ObjectAttribute.ObjectAttributeArea.View }, new List<UpdateMode>() { UpdateMode.Incremental_AddItemsMissingInTarget }, null);
        }

        /// <summary>
        /// Get the attribute with the given name and return the criticity of it. If the attribute can't be found, cannot be null anyway 
        /// but has a not value.
        /// </summary>
        public InformationCriticity GetAttributeCriticity(string aName)
        {
            // A null name gives None rather than searching.
            if (aName == null)
                return InformationCriticity.None;

            ObjectAttribute lObjectAttribute;
            // Names are compared after upper-casing both sides, so "__maxvalue" finds
            // "__MaxValue". The first match in attribute order wins, and unnamed attributes are
            // skipped.
            return (lObjectAttribute = (from lAttribute in Attributes where (lAttribute.Name != null ? lAttribute.Name.ToUpper().Equals(aName.ToUpper()) : false) select lAttribute).FirstOrDefault()) != null ? lObjectAttribute.Criticity : InformationCriticity.None;
        }

        /// <summary>
        /// Add a constraint statement attribute with the attribute name and value given as parameters.
        /// </summary>
        /// <returns>The added attribute.</returns>
        public ObjectAttribute AddAttribute(string aAttributeName, object aAttributeValue, ObjectAttributeValueType aObjectAttributeValueType = ObjectAttributeValueType.Any)
        {
            ObjectAttribute lObjectAttribute;
            // Only names that the template for the given type knows are added; any other name adds
            // nothing and returns null. The default type, Any, keeps every template rule.
            if ((lObjectAttribute = GetAllCheckRules(aObjectAttributeValueType).GetAttributeWithName(aAttributeName)) != null)
            {
                // The template rule is cloned, so its title, description and control type come
                // with it. For a list rule the value is appended to the template default,
                // otherwise it replaces the default. Example: "__MaxSize" with 20 turns the
                // default 500 into 20.
                if ((lObjectAttribute = lObjectAttribute.Clone()).IsValueList)
                    lObjectAttribute.AddValue(aAttributeValue);
                else
                    lObjectAttribute.SetValue(aAttributeValue);

                // The clone is handed to the single-attribute AddAttribute overload, so the
                // instance returned below is the one added.
                AddAttribute(lObjectAttribute);
            }

            // The result is either the attribute just added or null.
            return lObjectAttribute;
        }
        #endregion


        #region Operators

        /// <summary>
        /// Clone the current object.
        /// </summary>
        public new ObjectAttributeValueConstraintStatement Clone()
        {
            // Cloning.
            ObjectAttributeValueConstraintStatement lResult = new ObjectAttributeValueConstraintStatement { Description = Description };
            // Each attribute is added as its own Clone result rather than as the same instance,
            // and the description is copied over.
            foreach (ObjectAttribute lAttribute in Attributes)
                lResult.Attributes.Add(lAttribute.Clone());
            return lResult;
        }

        #endregion
    }
}

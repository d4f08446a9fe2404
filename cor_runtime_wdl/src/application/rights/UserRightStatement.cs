using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using raldelio.data.objects;

namespace cor_runtime_wdl.application.rights
{
    /// <summary>
    /// The rights of a visitor or a role: one boolean attribute a rule, named
    /// "entityKind#rightName".
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "user.rights", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("UserRightStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class UserRightStatement : ObjectDetail
    {
        /// <summary>
        /// True when the rule is granted; a rule not listed is not granted.
        /// </summary>
        public bool GetRuleValue(string aRuleName)
        {
            string lValue = GetAttributeStringValue(aRuleName).ToLower();
            return lValue == "true" || lValue == "%true()";
        }

        /// <summary>
        /// Adds each permission not yet listed, with its default value.
        /// </summary>
        public void RepairRights(List<ApplicationPermission> somePermissions)
        {
            if (somePermissions == null)
                return;
            foreach (ApplicationPermission lPermission in somePermissions)
            {
                if (lPermission != null && lPermission.Name != null && !HasAttributeWithName(lPermission.Name))
                    AddAttribute(lPermission.Name, lPermission.DefaultValue, ObjectAttributeValueType.Boolean);
            }
        }

        /// <summary>
        /// Takes over the rules of a role's statement. When the role participates with the ones
        /// taken before (DefineIfStarParticipate), a rule is granted if either grants it;
        /// otherwise the role's value replaces this one.
        /// </summary>
        public void UpdateRights(UserRightStatement aRightStatement, bool DefineIfStarParticipate = false)
        {
            if (aRightStatement == null)
                return;
            foreach (ObjectAttribute lRule in aRightStatement.Attributes)
            {
                if (lRule.Name == null)
                    continue;
                bool lValue = aRightStatement.GetRuleValue(lRule.Name);
                if (DefineIfStarParticipate)
                    lValue = lValue || GetRuleValue(lRule.Name);
                AddAttribute(lRule.Name, lValue, ObjectAttributeValueType.Boolean);
            }
        }
    }
}

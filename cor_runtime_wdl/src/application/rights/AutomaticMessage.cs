/*
 * Holds an automatic user message as properties that the XmlSerializer reads and writes under the
 * dkm namespace: its result kind, label, optional link, redirection flag, display option and
 * display condition.
 */
using System;
using System.Xml.Serialization;
using raldelio.data.@global;
using raldelio.system.script;
using raldelio.system.tracking;

namespace cor_runtime_wdl.application.rights
{
    /// <summary>
    /// A message a project shows its users automatically, under a display condition, possibly
    /// with a link to a section.
    /// </summary>
    [Serializable]
    [XmlType("AutomaticMessage", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class AutomaticMessage
    {
        /// <summary>
        /// XmlSerializer writes these members by name, so renaming one stops saved messages from
        /// loading.
        /// </summary>
        [Serializable]
        [XmlType("AutomaticMessage_DisplayOption", Namespace = "http://www.w3.org/2001/dkm.xsd")]
        public enum AutomaticMessage_DisplayOption
        {
            Session,
            Hideable,
            Forever
        }

        [XmlElement("id")]
        public string Id { get; set; }

        /// <summary>
        /// Uses the task log's result kinds, so a message takes the same kinds as task results.
        /// </summary>
        [XmlElement("kind")]
        public TaskResult.TaskResultKind Kind { get; set; }

        [XmlElement("label")]
        public GlobalObjectAttribute Label { get; set; }

        [XmlElement("linkUri")]
        public string LinkUri { get; set; }

        [XmlElement("isAutomaticRedirection")]
        public bool IsAutomaticRedirection { get; set; }

        [XmlElement("displayOption")]
        public AutomaticMessage_DisplayOption DisplayOption { get; set; }

        [XmlElement("displayCondition")]
        public DataExpression DisplayCondition { get; set; }
    }
}

/*
 * A serializable record of one entry in a visitor's navigation history: its section name, module,
 * URIs, title, scroll offset and anchor index. Objects is excluded from XML, so any attached
 * objects are lost when a history is serialized and read back.
 */
using System;
using System.Xml.Serialization;

namespace pbl_bizLibSession_blb.classes.navigation
{
    public class VisitorNavigationSection
    {
        private string m_CompleteSectionName;
        private string m_ModuleName;
        private string m_Uri;
        private string m_RawUri;
        private string m_Title;
        private bool m_IsInitializeSection;
        private double m_VerticalOffset;
        private object[] m_Objects;
        /// <summary>
        /// Index in the owning history list of the anchor entry this section belongs to; -1 means
        /// none.
        /// </summary>
        private int m_AnchorPageIndex;
        private bool m_IsRecordedInHistory;

        [XmlElement("completeSectionName")]
        public string CompleteSectionName
        {
            get { return m_CompleteSectionName; }
            set { m_CompleteSectionName = value; }
        }

        [XmlElement("moduleName")]
        public string ModuleName
        {
            get { return m_ModuleName; }
            set { m_ModuleName = value; }
        }

        [XmlElement("uri")]
        public string Uri
        {
            get { return m_Uri; }
            set { m_Uri = value; }
        }

        [XmlElement("rawUri")]
        public string RawUri
        {
            get { return m_RawUri; }
            set { m_RawUri = value; }
        }

        [XmlElement("title")]
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        [XmlElement("isInitializeSection")]
        public bool IsInitializeSection
        {
            get { return m_IsInitializeSection; }
            set { m_IsInitializeSection = value; }
        }

        [XmlElement("verticalOffset")]
        public double VerticalOffset
        {
            get { return m_VerticalOffset; }
            set { m_VerticalOffset = value; }
        }

        /// <summary>
        /// Excluded from serialization, so this is null after the section is read back from XML.
        /// </summary>
        [XmlIgnore]
        public object[] Objects
        {
            get { return m_Objects; }
            set { m_Objects = value; }
        }

        [XmlElement("anchorPageIndex")]
        public int AnchorPageIndex
        {
            get { return m_AnchorPageIndex; }
            set { m_AnchorPageIndex = value; }
        }

        [XmlElement("isRecordedInHistory")]
        public bool IsRecordedInHistory
        {
            get { return m_IsRecordedInHistory; }
            set { m_IsRecordedInHistory = value; }
        }

        /// <summary>
        /// Defaults give a blank, unanchored section that is recorded in history. A section built
        /// this way also serves as the placeholder returned for an invalid current index.
        /// </summary>
        public VisitorNavigationSection()
        {
            CompleteSectionName = "";
            Title = "";
            AnchorPageIndex = -1;
            IsRecordedInHistory = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the anchor stays -1, history recording stays
        /// on and the title stays empty.
        /// </summary>
        public VisitorNavigationSection(string aName, bool aIsInitializeSection, params object[] someObjects)
            : this()
        {
            CompleteSectionName = aName;
            IsInitializeSection = aIsInitializeSection;
            Objects = someObjects;
        }

        /// <summary>
        /// Same as the overload above but also sets the title; the anchor and history flag keep
        /// their defaults.
        /// </summary>
        public VisitorNavigationSection(string aName, string aTitle, bool aIsInitializeSection, params object[] someObjects)
            : this()
        {
            CompleteSectionName = aName;
            Title = aTitle;
            IsInitializeSection = aIsInitializeSection;
            Objects = someObjects;
        }
    }
}

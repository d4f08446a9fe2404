/*
 * Keeps a visitor's browser-like history of navigation sections and records navigation and
 * language events in a task log. The section list and the current index are serialized to XML,
 * while the session manager, log and previous-section URIs are not. Do_GoToSection drops any
 * forward history, appends the new section, moves the index to it and logs the move through
 * LogEvent. Callers read the current or previous entry through accessors that differ in how they
 * handle an out-of-range index: some clamp it, one returns a blank section and one returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using raldelio.data.@global;
using raldelio.system.tracking;
using cor_runtime_wdl.application.actions;

namespace pbl_bizLibSession_blb.classes.navigation
{
    public class VisitorNavigation
    {
        /// <summary>
        /// Ordered oldest to newest; entries after CurrentIndex are forward history and are
        /// discarded by the next Do_GoToSection.
        /// </summary>
        private List<VisitorNavigationSection> m_NavigationSections = new List<VisitorNavigationSection>();
        /// <summary>
        /// -1 means no current entry, the state after construction or after
        /// RemoveSectionsFromHistory.
        /// </summary>
        private int m_CurrentIndex = -1;
        private SessionManager m_SessionManager;
        private string m_PreviousSectionRawUri;
        private string m_PreviousSectionUri;
        private TaskLog m_Log;

        [XmlIgnore]
        public SessionManager SessionManager
        {
            get { return m_SessionManager; }
            set { m_SessionManager = value; }
        }

        [XmlArray("navigation.sections")]
        [XmlArrayItem("navigation.section")]
        public List<VisitorNavigationSection> NavigationSections
        {
            get { return m_NavigationSections; }
            set { m_NavigationSections = value; }
        }

        [XmlElement("currentIndex")]
        public int CurrentIndex
        {
            get { return m_CurrentIndex; }
            set { m_CurrentIndex = value; }
        }

        [XmlIgnore]
        public VisitorNavigationSection CurrentNavigationSection
        {
            // Clamps the index rather than failing: with three sections, an index of -1 reads
            // entry 0 and an index of 7 reads entry 2. Null is returned only when the list is
            // empty.
            get
            {
                if (NavigationSections.Count == 0)
                    return null;
                int i = m_CurrentIndex <= 0 ? 0 : m_CurrentIndex;
                i = i < NavigationSections.Count ? i : NavigationSections.Count - 1;
                return NavigationSections[i];
            }
        }

        [XmlIgnore]
        public string CurrentSectionUri
        {
            get
            {
                VisitorNavigationSection currentNavigationSection = CurrentNavigationSection;
                if (currentNavigationSection == null)
                    return "";
                return currentNavigationSection.Uri;
            }
        }

        [XmlIgnore]
        public string CurrentSectionRawUri
        {
            get
            {
                VisitorNavigationSection currentNavigationSection = CurrentNavigationSection;
                if (currentNavigationSection == null)
                    return "";
                return currentNavigationSection.RawUri;
            }
        }

        [XmlIgnore]
        public string PreviousSectionRawUri
        {
            get { return m_PreviousSectionRawUri; }
            set { m_PreviousSectionRawUri = value; }
        }

        [XmlIgnore]
        public string PreviousSectionUri
        {
            get { return m_PreviousSectionUri; }
            set { m_PreviousSectionUri = value; }
        }

        [XmlIgnore]
        public TaskLog Log
        {
            get { return m_Log; }
            set { m_Log = value; }
        }

        public VisitorNavigation()
        {
            Log = new TaskLog();
        }

        public VisitorNavigation(SessionManager aSessionManager)
            : this()
        {
            SessionManager = aSessionManager;
        }

        public SessionManager GetSessionManager()
        {
            return SessionManager;
        }

        public virtual string GetCurrentSectionHomeUri()
        {
            return "/";
        }

        /// <summary>
        /// Unlike CurrentNavigationSection, this does not clamp: an out-of-range index yields a new
        /// blank section (empty name and title, anchor -1), never null.
        /// </summary>
        public VisitorNavigationSection GetCurrentNavigationSection()
        {
            if (CurrentIndex >= 0 && CurrentIndex <= NavigationSections.Count - 1)
                return NavigationSections[CurrentIndex];
            else
                return new VisitorNavigationSection();
        }

        public VisitorNavigationSection GetPreviousNavigationSection()
        {
            int i = CurrentIndex - 1;
            // When there is no earlier entry (index 0 or -1), the first section is returned
            // instead, or null when the history is empty.
            if (i >= 0 && i <= NavigationSections.Count - 1)
                return NavigationSections[i];
            if (i < 0 && NavigationSections.Count > 0)
                return NavigationSections[0];
            else
                return null;
        }

        /// <summary>
        /// The default ignores the query string and uses the section name itself as the URI;
        /// derived classes can override this.
        /// </summary>
        public virtual string GetSectionUri(string aCompleteSectionName, string aUriQueryString = null)
        {
            return aCompleteSectionName;
        }

        /// <summary>
        /// Counts the dots and subtracts one more when any dot is present. For example, "a.b.c"
        /// splits into 3 parts, giving 2, then 1 after the extra subtraction. "a.b" gives 0, and a
        /// name with no dot, including an empty one, also gives 0.
        /// </summary>
        public int GetCompleteSectionLevel(string aCompleSectionName = null)
        {
            if (aCompleSectionName == null)
            {
                if (CurrentNavigationSection != null)
                    aCompleSectionName = CurrentNavigationSection.CompleteSectionName;
                else
                    aCompleSectionName = "";
            }
            // A single trailing "$" is dropped before counting, so "a.b.c$" gives the same level
            // as "a.b.c".
            if (aCompleSectionName.EndsWith("$"))
                aCompleSectionName = aCompleSectionName.Substring(0, aCompleSectionName.Length - 1);
            int num = aCompleSectionName.Split(new char[1]
            {
        '.'
            }).Length - 1;
            if (aCompleSectionName.Contains("."))
                num -= 1;
            return num;
        }

        public virtual string GetApplicationServiceUri(string aApplicationServiceId, string aQueryString = null)
        {
            return "";
        }

        /// <summary>
        /// Works like following a link in a browser. Forward history is cut off, the section is
        /// appended unless it repeats the last one, and it becomes current.
        /// </summary>
        public virtual void Do_GoToSection(VisitorNavigationSection aNavigationSection, bool aIsAnchorSection = false)
        {
            // Drops every entry after the current one. For example, with [A,B,C] and index 0, B
            // and C are removed. With index -1, the whole list is cleared.
            if (CurrentIndex < NavigationSections.Count - 1)
                NavigationSections.RemoveRange(CurrentIndex + 1, NavigationSections.Count - CurrentIndex - 1);
            // The truncation above has already happened, so a null section or a repeat of the last
            // entry's name still loses the forward history but adds nothing and logs nothing.
            if (aNavigationSection == null || (NavigationSections.Count != 0 && NavigationSections[NavigationSections.Count - 1] != null && NavigationSections[NavigationSections.Count - 1].CompleteSectionName == aNavigationSection.CompleteSectionName))
                return;
            // An anchor section stores the index of the entry that was current before it. Other
            // sections inherit the last entry's anchor, or -1 in an empty history. For example,
            // going from index 1 to a new anchor section gives it anchor 1.
            aNavigationSection.AnchorPageIndex = aIsAnchorSection ? CurrentIndex : (NavigationSections.Count == 0 ? -1 : NavigationSections[NavigationSections.Count - 1].AnchorPageIndex);
            NavigationSections.Add(aNavigationSection);
            CurrentIndex = NavigationSections.Count - 1;
            // Runs after the index moves, so the logged URL is the new section's URI.
            LogEvent(CurrentSectionUri, null, ActionKind.Navigation.ToString(), null, null);
        }

        /// <summary>
        /// Requires SessionManager to be set. The culture is replaced and logged only when it
        /// differs case-insensitively from the stored one or none is stored, so "EN-us" after
        /// "en-US" is ignored.
        /// </summary>
        public virtual void Do_ChangeLanguage(string aUICultureName)
        {
            if (aUICultureName == null)
                return;
            if (SessionManager.CurrentVisitor == null)
                return;
            if (SessionManager.CurrentVisitor.PreferenceStatement.CurrentUICultureName == null || SessionManager.CurrentVisitor.PreferenceStatement.CurrentUICultureName.ToLower() != aUICultureName.ToLower())
            {
                SessionManager.CurrentVisitor.PreferenceStatement.CurrentUICultureName = aUICultureName;
                LogEvent(CurrentSectionUri, null, "change.UICulture", null, new string[1][]
                {
            new string[2]{ "UICulture", aUICultureName }
                });
            }
        }

        /// <summary>
        /// The index moves to the new last entry, not to the one before the removed entry. For
        /// example, removing B from [A,B,C] at index 1 leaves [A,C] with C current.
        /// </summary>
        public void RemoveCurrentSectionFromHistory()
        {
            if (CurrentIndex >= 0 && CurrentIndex <= NavigationSections.Count - 1)
            {
                NavigationSections.RemoveAt(CurrentIndex);
                CurrentIndex = NavigationSections.Count - 1;
            }
        }

        public void RemoveSectionsFromHistory()
        {
            NavigationSections.Clear();
            CurrentIndex = -1;
        }

        /// <summary>
        /// Does nothing when there is no valid current entry, so a scroll position is never written
        /// to a clamped or blank section.
        /// </summary>
        public void UpdateCurrentSectionVerticalOffset(double aVerticalOffset)
        {
            if (CurrentIndex >= 0 && CurrentIndex <= NavigationSections.Count - 1 && NavigationSections[CurrentIndex] != null)
                NavigationSections[CurrentIndex].VerticalOffset = aVerticalOffset;
        }

        /// <summary>
        /// Builds a result stamped with local time, uses the event name as the result code, and
        /// starts its detail from the supplied attribute pairs. It then appends URL, objectName and
        /// userId, adds the result to Log, and returns it to the caller.
        /// </summary>
        public TaskResult LogEvent(string aUri, string aObjectName, string aEventName, string aDescription = null, string[][] aDetailAttributeTable = null)
        {
            TaskResult taskResult = new TaskResult();
            taskResult.Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            taskResult.ResultCode = aEventName;
            taskResult.Description = aDescription == null ? null : new GlobalObjectAttribute(aDescription);
            taskResult.Detail = new global::raldelio.data.objects.BasicObjectDetail(aDetailAttributeTable);
            taskResult.Detail.AddAttribute("URL", aUri);
            taskResult.Detail.AddAttribute("objectName", aObjectName);
            // With no session manager the user id is logged as an empty string.
            taskResult.Detail.AddAttribute("userId", SessionManager != null ? SessionManager.CurrentVisitor.CompleteLogin : "");
            Log.AddTaskResult(taskResult);
            return taskResult;
        }
    }
}

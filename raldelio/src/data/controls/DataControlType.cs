/*
 * Enumerates data control kinds; the default value is None, numbered 0.
 */
namespace raldelio.data.controls
{
    /// <summary>
    /// Types of data controls in CORE
    /// </summary>
    public enum DataControlType {
        None,
        /// <summary>
        /// Values count up from 0 in declaration order, so inserting a member renumbers every later
        /// one.
        /// </summary>
        Auto,
        TextBox,
        CheckBox,
        RadioButtonList,
        Calendar,
        ListBox,
        ComboBox,
        Label,
        LinkButton,
        Hyperlink,
        DownloadLinkButton,
        MemoTextBox,
        PasswordTextBox,
        ClientFileSelector,
        ProgressBar,
        TimeSelector,
        WeekDaySelector,
        GlobalObjectEditor,
        DatabaseTableEditor,
        EmailEditor,
        RepositoryFileEditor,
        Custom
    }
}

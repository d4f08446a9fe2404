using System.Linq;
using System.Windows;

using raldelio.system.tracking;
using pelviTec.controls.information;

namespace pelviTec.controls
{
    /// <summary>
    /// Shows the results of a task log in a message box: one line per result title, with the
    /// error icon when the log holds errors or exceptions, the warning icon for warnings only.
    /// </summary>
    public static class TaskLogMessageBox
    {
        public static MessageBoxResult Show(TaskLog aTaskLog, Window aOwnerWindow = null, string aCaption = null)
        {
            string lText = string.Join("\n", aTaskLog.TaskResults.Select(r => r.Title == null ? "" : r.Title.GetLabel()));

            MessageBoxImage lImage = aTaskLog.HasTaskErrorsOrExceptions() ? MessageBoxImage.Error
                : (aTaskLog.HasTaskErrorsOrExceptionsOrWarnings() ? MessageBoxImage.Warning : MessageBoxImage.Information);

            return Window_MessageBox.Show(aOwnerWindow, lText, aCaption, MessageBoxButton.OK, lImage);
        }
    }
}

/*
 * A user control that holds a TaskLog, set either through its constructor or through the TaskLog
 * property. The constructor that takes a log chains to the default one, so InitializeComponent
 * runs before the log is stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using raldelio.system.tracking;

namespace pelviTec.controls.bpm
{
    public partial class ExecutionWindow_TaskLog_View : System.Windows.Controls.UserControl
    {
        TaskLog iTaskLog;

        public TaskLog TaskLog
        {
            get { return iTaskLog; }
            set { iTaskLog = value; }
        }


        public ExecutionWindow_TaskLog_View()
        {
            InitializeComponent();
        }

        public ExecutionWindow_TaskLog_View(TaskLog aTaskLog)
            :this()
        {
            iTaskLog = aTaskLog;
        }



        public void Refresh()
        {
        }
    }
}

/*
 * Shows an editor window that binds one multi-line text field of an information reference to a
 * form box and reports whether the user confirmed. The constructor stores the owner and the
 * reference, then Initialize resets IsEchaped and Refresh hands the icons and the field list to
 * formBox_Connection. When the form box raises an attribute update, CheckValues builds a fresh
 * TaskLog for that attribute, and its results are merged into the caller's log. Closing by Escape
 * leaves IsEchaped true, while the update button clears it before closing, so callers read it
 * after the window has closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using raldelio.data.controls;
using raldelio.system.tracking;

using pbl_bizLibFormsGrids_blb.classes.forms;
using zallelor_winControls_wdl.controls.databind.forms;
using zallelor_winControls_wdl.controls.databind.forms.viewers;

using pelviTec.main;

namespace pelviTec.controls.references
{
  /// <summary>
  /// Interaction logic for Window_ReferenceEditor_TextString.xaml
  /// </summary>
  public partial class Window_ReferenceEditor_TextString : Window
  {
    /// <summary>
    /// True until Button_Update_Click runs; any other way of closing, including Escape or the title
    /// bar, leaves it true, so true means the update button was not used.
    /// </summary>
    public bool IsEchaped { get; set; }

    #region Variables
    private raldelio.data.references.InformationReference _informationReference = null;
    #endregion

    public Window_ReferenceEditor_TextString(Window aWindow, raldelio.data.references.InformationReference aInformationReference)
    {
      InitializeComponent();

      this.Owner = aWindow;

      _informationReference = aInformationReference;

      Initialize();
    }

    public void Initialize()
    {
      IsEchaped = true;
      Refresh();
    }

    #region Control-Funktions
    public void Refresh()
    {
      // The icons come from pack URIs inside the pelviTec assembly and are rebuilt on every
      // Refresh.
      formBox_Connection.ImageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
      {
        Source_Edit = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
        Source_Save = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
        Source_SaveCancel = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png"))
      };

      // Only the DataString property is exposed, edited through a multi-line memo box labelled
      // String.
      formBox_Connection.SetObject(_informationReference,
        new List<DataFormAttribute>()
        {
              new DataFormAttribute()
              {
                BoundDataField = "DataString",
                Text = "String",
                ControlType = DataControlType.MemoTextBox
              }
        });
    }

    private void _formBox_Connection_OnAttributeUpdating(DataFormAttribute e, TaskLog aTaskLog)
    {
      // The log may already hold entries from the form box; the check results are appended, and
      // the error test below looks at the whole log, not only the new entries.
      aTaskLog.AddTaskResults(CheckValues(e));

      if (aTaskLog.HasTaskErrorsOrExceptions())
      {
        TaskLogMessageBox.Show(aTaskLog, Owner);
      }
    }

    private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == System.Windows.Input.Key.Escape)
      {
        Close();
      }
    }

    private void Button_Update_Click(object sender, RoutedEventArgs e)
    {
      IsEchaped = false;
      Close();
    }
    #endregion

    /// <summary>
    /// Matches the attribute name case-insensitively; a null attribute or a name other than host
    /// and port yields an empty log. For port, each failing check adds one error and breaks out of
    /// the switch, so at most one error is logged: empty gives Port missing, abc gives Port must be
    /// integer, 0 or 70000 gives the range error, and 8080 gives none.
    /// </summary>
    public TaskLog CheckValues(DataFormAttribute aDataFormAttribute)
    {
      TaskLog taskLog = new TaskLog();

      if (aDataFormAttribute != null)
      {
        switch (aDataFormAttribute.Name.ToLower())
        {
          case "host":
            {
              string lValue = aDataFormAttribute.GetValue();

              if (string.IsNullOrEmpty(lValue))
              {
                taskLog.AddTaskError("Host missing.",
                  raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
              }
            }
            break;
          case "port":
            {
              string lValue = aDataFormAttribute.GetValue();

              if (string.IsNullOrEmpty(lValue))
              {
                taskLog.AddTaskError("Port missing.",
                  raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
                break;
              }

              int lIntegerValue;

              if (!int.TryParse(lValue, out lIntegerValue))
              {
                taskLog.AddTaskError("Port must be integer.",
                  raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
                break;
              }
              else
              {
                if (lIntegerValue < 1 || lIntegerValue > 65535)
                {
                  taskLog.AddTaskError("Port must be between 1 and 65535.",
                    raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
                  break;
                }
              }
            }
            break;
        }
      }

      return taskLog;
    }
  }
}

/*
 * Shows an editor window for the file path and XPath of an information reference and reports
 * whether the user confirmed. The constructor stores the owner and the reference, Initialize
 * resets IsEchaped and calls Refresh, and Refresh binds the two fields to formBox_Connection.
 * Attribute updates from the form box are checked by CheckValues, and any errors are shown in a
 * message box owned by the owner window. Only the update button sets IsEchaped to false before
 * closing.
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
  /// Interaction logic for Window_ReferenceEditor_XmlFile.xaml
  /// </summary>
  public partial class Window_ReferenceEditor_XmlFile : Window
  {
    /// <summary>
    /// Stays true when the window closes through Escape or the title bar; it is false only after
    /// the update button.
    /// </summary>
    public bool IsEchaped { get; set; }

    #region Variables
    private raldelio.data.references.InformationReference _informationReference = null;
    #endregion

    public Window_ReferenceEditor_XmlFile(Window aWindow, raldelio.data.references.InformationReference aInformationReference)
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
      // A new image set is assigned on each Refresh, so calling Refresh again replaces the icons
      // with fresh BitmapImage instances.
      formBox_Connection.ImageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
      {
        Source_Edit = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png")),
        Source_Save = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png")),
        Source_SaveCancel = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png"))
      };

      formBox_Connection.SetObject(_informationReference,
        new List<DataFormAttribute>()
        {
              new DataFormAttribute()
              {
                // The file path uses the file select control, the XPath a text box.
                BoundDataField = "FilePath",
                Text = "File path",
                ControlType = DataControlType.ClientFileSelector
              },
              new DataFormAttribute()
              {
                BoundDataField = "XPath",
                Text = "XPath",
                ControlType = DataControlType.TextBox
              }
        });
    }

    private void _formBox_Connection_OnAttributeUpdating(DataFormAttribute e, TaskLog aTaskLog)
    {
      // Appends this attribute's check results to the supplied log; the error test also covers
      // entries that were already there.
      aTaskLog.AddTaskResults(CheckValues(e));

      if (aTaskLog.HasTaskErrorsOrExceptions())
      {
        TaskLogMessageBox.Show(aTaskLog, Owner);
      }
    }

    private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Escape closes without touching IsEchaped, so it still reads true afterwards.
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
    /// Builds a new log for one attribute, matching its name case-insensitively, so FilePath and
    /// filepath both hit the first case. Each case tests only for null or empty: a path of
    /// C:\data.xml passes, while an empty XPath logs Xpath missing. A null attribute or any other
    /// name returns an empty log.
    /// </summary>
    public TaskLog CheckValues(DataFormAttribute aDataFormAttribute)
    {
      TaskLog taskLog = new TaskLog();

      if (aDataFormAttribute != null)
      {
        switch (aDataFormAttribute.Name.ToLower())
        {
          case "filepath":
            {
              string lValue = aDataFormAttribute.GetValue();

              if (string.IsNullOrEmpty(lValue))
              {
                taskLog.AddTaskError("File path missing.",
                  raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
              }
            }
            break;
          case "xpath":
            {
              string lValue = aDataFormAttribute.GetValue();

              if (string.IsNullOrEmpty(lValue))
              {
                taskLog.AddTaskError("Xpath missing.",
                  raldelio.system.tracking.TaskResult.TaskResultCriticality.High, "pelviTec", "");
              }
            }
            break;
        }
      }

      return taskLog;
    }
  }
}

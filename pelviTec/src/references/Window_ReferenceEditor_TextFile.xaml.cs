/*
 * Dialog that edits the FilePath and DataFieldIndex of an InformationReference through a form box.
 * The constructor sets the owner window, stores the reference and runs Initialize, which marks the
 * dialog as escaped and binds the form through Refresh. Each attribute update is checked by
 * CheckValues, and any error is shown in a TaskLogMessageBox. Only the Update button clears
 * IsEchaped before closing, so the caller reads that flag after the window closes to tell a
 * confirmed edit from a cancelled one.
 */
using pbl_bizLibFormsGrids_blb.classes.forms;
using zallelor_winControls_wdl.controls.databind.forms.viewers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace pelviTec.controls.references
{
    /// <summary>
    /// Interaction logic for Window_ReferenceEditor_TextFile.xaml
    /// </summary>
    public partial class Window_ReferenceEditor_TextFile
    {
        /// <summary>
        /// Indique si la fentre a t ferme via un Echap
        /// </summary>
        public bool IsEchaped { get; set; } = false;

        /// <summary>
        /// Objet technique
        /// </summary>
        private raldelio.data.references.InformationReference _informationReference = null;

        /// <summary>
        /// The owner is set before Initialize so that later error boxes can be parented to it.
        /// </summary>
        public Window_ReferenceEditor_TextFile(Window aWindow, raldelio.data.references.InformationReference aInformationReference)
        {
            InitializeComponent();
            this.Owner = aWindow;

            this._informationReference = aInformationReference;

            Initialize();
        }

        #region Methods

        public void Initialize()
        {
            #region Initialisations des variables

            // The dialog starts out as cancelled: Escape or any other close leaves this true, and
            // only button_Update_Click sets it to false.
            IsEchaped = true;

            #endregion

            Refresh();
        }

        /// <summary>
        /// Actualiser l'interface
        /// </summary>
        public void Refresh()
        {
            #region Traitements

            #region Liste des attributs affich

            // Creation d'une liste d'attributs  afficher
            List<DataFormAttribute> attributeViewerAttributes = new List<DataFormAttribute>
            {
                new DataFormAttribute { BoundDataField = "FilePath", Text = "File path", ControlType = raldelio.data.controls.DataControlType.TextBox },
                new DataFormAttribute { BoundDataField = "DataFieldIndex", Text = "Field index", ControlType = raldelio.data.controls.DataControlType.TextBox },
            };

            #endregion

            #region Param鑼es de l'attributeViewer

            // The same three icons are loaded from the application's own pack resources on every
            // Refresh.
            this.formBox_Connection.ImageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png", UriKind.Absolute)),
                Source_Save = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png", UriKind.Absolute)),
                Source_SaveCancel = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png", UriKind.Absolute)),
            };

            #endregion

            // The stored reference is bound to the two attribute rows built above.
            this.formBox_Connection.SetObject(this._informationReference, attributeViewerAttributes);

            #endregion
        }

        #region Events + CheckValues

        private void formBox_Connection_OnAttributeUpdating(DataFormAttribute e, raldelio.system.tracking.TaskLog result)
        {
            // The result of checking this one attribute is merged into the form's log. Any error
            // or exception brings up a message box owned by the dialog's owner.
            result.AddTaskResults(CheckValues(e));
            if (result.HasTaskErrorsOrExceptions())
            {
                TaskLogMessageBox.Show(result, this.Owner);
                return;
            }
        }

        private void Window_ReferenceEditor_TextFile_KeyDown(object sender, KeyEventArgs e)
        {
            // Every key other than Escape is ignored; closing this way leaves IsEchaped true.
            if (e.Key != Key.Escape) return;

            this.Close();
        }

        private void button_Update_Click(object sender, RoutedEventArgs e)
        {
            #region Initialisations des variables

            // The flag is cleared before Close so the caller sees the confirmed outcome once the
            // window has shut.
            IsEchaped = false;

            #endregion

            this.Close();
        }

        /// <summary>
        /// Teste les valeurs
        /// </summary>
        /// <param name="aDataFormAttribute">Attribut chang</param>
        /// <returns>Retourne True si les valeurs sont valides</returns>
        public raldelio.system.tracking.TaskLog CheckValues(DataFormAttribute aDataFormAttribute)
        {
            #region Initialisations des variables

            raldelio.system.tracking.TaskLog result = new raldelio.system.tracking.TaskLog();

            #endregion

            #region Traitements

            // Si l'attribut  un valeur  tester
            if (aDataFormAttribute != null)
            {
                // The lower-cased Name is compared, so both "FilePath" and "filepath" select the
                // path check.
                switch (aDataFormAttribute.Name.ToLower())
                {
                    case "filepath":
                        string filePath = aDataFormAttribute.GetValue();
                        // Only emptiness is tested; the path is not checked against the file
                        // system.
                        if (string.IsNullOrEmpty(filePath)) result.AddTaskError("File path missing.", raldelio.system.tracking.TaskResult.TaskResultCriticality.VeryHigh, "pelviTec");
                        break;
                    case "datafieldindex":
                        string datafieldindex = aDataFormAttribute.GetValue();
                        // Examples: "" reports missing, "abc" reports not an integer, "0" or "-3"
                        // reports the lower-bound error, and "1" or "5" passes.
                        if (!string.IsNullOrEmpty(datafieldindex))
                        {
                            int dataFieldIndex;
                            if (!int.TryParse(datafieldindex, out dataFieldIndex)) result.AddTaskError("Field index must be integer.", raldelio.system.tracking.TaskResult.TaskResultCriticality.VeryHigh, "pelviTec");
                            else
                            {
                                if (dataFieldIndex < 1) result.AddTaskError("Field index must be greater than 1.", raldelio.system.tracking.TaskResult.TaskResultCriticality.VeryHigh, "pelviTec");
                            }
                        }
                        else result.AddTaskError("Field index missing.", raldelio.system.tracking.TaskResult.TaskResultCriticality.VeryHigh, "pelviTec");
                        break;
                    // A null attribute or any other name returns an empty log.
                    default:
                        break;
                }
            }

            #endregion

            // Returns only the errors for this one attribute;
            // formBox_Connection_OnAttributeUpdating merges them into its log.
            return result;
        }

        #endregion

        #endregion
    }
}

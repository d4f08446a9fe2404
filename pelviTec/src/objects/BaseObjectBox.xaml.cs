/*
 * Displays one object in an embedded form box and checks what the user typed. Callers set the
 * configuration properties and the object, through Initialize or Object, and then call Refresh.
 * Refresh reads those fields as they are at that moment, builds the attribute list for the chosen
 * section and pushes both the settings and the object into ObjectFormBox1. The form box's updating
 * and updated callbacks are passed on unchanged through this box's own two events. CheckValues
 * walks the attributes currently held by the form box and collects validation errors in a TaskLog
 * instead of throwing.
 */
using pbl_bizLibFormsGrids_blb.classes.forms;
using zallelor_winControls_wdl.controls.databind.forms.viewers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace pelviTec.controls.objects
{
    /// <summary>
    /// Interaction logic for BaseObjectBox.xaml
    /// </summary>
    public partial class BaseObjectBox
    {
        /// <summary>
        /// Selects which group of attributes Refresh builds: General gives Title and Description,
        /// Details gives identifier, GUID, dates and an optional lock, and UserRules gives
        /// Visibility.
        /// </summary>
        public enum BaseObjectBoxSection
        {
            General = 0,
            Details = 1,
            UserRules = 2
        }

        /// <summary>
        /// Only loads the XAML; nothing is bound to the form box until Initialize or Object and
        /// then Refresh have run.
        /// </summary>
        public BaseObjectBox()
        {
            InitializeComponent();
        }

        #region Variables

        /// <summary>
        /// Objet informatique
        /// </summary>
        private object _object = null;

        /// <summary>
        /// Culture utilis鳬
        /// </summary>
        private string _currentUICulture = "*";

        /// <summary>
        /// Mode de la formBox
        /// </summary>
        private DataForm.FormBoxMode _currentMode = DataForm.FormBoxMode.View;

        /// <summary>
        /// Mode lecture seule
        /// </summary>
        private bool _isReadOnly = false;

        /// <summary>
        /// Type d'ðition pour les listes
        /// </summary>
        private BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode _editionMode = BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode.AutomaticInPlace;

        /// <summary>
        /// Publique
        /// </summary>
        private bool _isGlobalEditionPossible = false;

        /// <summary>
        /// Modifiable
        /// </summary>
        private bool _isLockEditable = false;

        /// <summary>
        /// Section affiche
        /// </summary>
        private BaseObjectBoxSection _displayedSection = BaseObjectBoxSection.General;

        /// <summary>
        /// Largeur de la colonne gauche
        /// </summary>
        private double _leftColumnWidth = 260;

        #endregion

        #region Properties

        /// <summary>
        /// Section affichée
        /// </summary>
        public BaseObjectBoxSection DisplayedSection
        {
            // Setting this does not redraw anything; the value is read on the next Refresh, which
            // also resets it to General whenever CurrentMode is Insert.
            get { return _displayedSection; }
            set { _displayedSection = value; }
        }

        /// <summary>
        /// Publique
        /// </summary>
        public bool IsGlobalEditionPossible
        {
            // When true, Refresh gives Title and Description a GlobalObjectEditor control instead
            // of a plain text control.
            get { return _isGlobalEditionPossible; }
            set { _isGlobalEditionPossible = value; }
        }

        /// <summary>
        /// Verrou modifiable
        /// </summary>
        public bool IsLockEditable
        {
            // When true, the Details section gains an IsLocked checkbox.
            get { return _isLockEditable; }
            set { _isLockEditable = value; }
        }

        /// <summary>
        /// Mode de la formBox
        /// </summary>
        public DataForm.FormBoxMode CurrentMode
        {
            // Copied to the form box on Refresh; Insert also forces the General section.
            get { return _currentMode; }
            set { _currentMode = value; }
        }

        /// <summary>
        /// Mode lecture seule
        /// </summary>
        public bool IsReadOnly
        {
            // Applied both to each editable attribute and to the form box as a whole on Refresh;
            // read-only fields such as Id stay locked regardless.
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        /// <summary>
        /// Largeur de la colonne gauche
        /// </summary>
        public double LeftColumnWidth
        {
            // Default 260; copied to the form box only when Refresh runs.
            get { return _leftColumnWidth; }
            set { _leftColumnWidth = value; }
        }

        /// <summary>
        /// Objet informatique
        /// </summary>
        public object Object
        {
            get { return _object; }
            set { _object = value; }
        }

        /// <summary>
        /// Culture utilisée
        /// </summary>
        public string CurrentUICulture
        {
            // Default "*"; Refresh sends it to the form box and also as the "CurrentKey" control
            // option of Title and Description.
            get { return _currentUICulture; }
            set { _currentUICulture = value; }
        }

        /// <summary>
        /// Type d'édition pour les listes
        /// </summary>
        public BasicFormBoxAttributeViewer.BasicFormBoxAttributeViewer_EditionMode EditionMode
        {
            // Default AutomaticInPlace; passed to the form box on Refresh.
            get { return _editionMode; }
            set { _editionMode = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Attribut en cours de modification
        /// </summary>
        public event FormBoxAttributeViewer.AttributeEventHandler OnAttributeUpdating;

        /// <summary>
        /// Attribut modifié
        /// </summary>
        public event FormBoxAttributeViewer.AttributeEventHandler OnAttributeUpdated;

        #endregion

        #region Methods

        /// <summary>
        /// Affiche un objet technique
        /// </summary>
        /// <param name="aObject"></param>
        public void Initialize(object aObject)
        {
            #region Initialisation des variables

            // Only stores the object; the display changes once Refresh is called.
            this._object = aObject;

            #endregion
        }

        /// <summary>
        /// Actualiser la bo糲e
        /// </summary>
        public void Refresh()
        {
            #region Traitements

            #region Liste d硊oulante des langues

            // Language options come from GetAllUICultureInformation: each culture becomes an
            // option whose value is its Name, for example "fr-FR", and whose text is its
            // DisplayName. Title and Description share this one list.
            List<DataFormAttributeOption> result = new List<DataFormAttributeOption>();
            CultureInfo[] resultCulture = raldelio.data.global.GlobalObjectAttribute.GetAllUICultureInformation();
            foreach (CultureInfo item in resultCulture)
            {
                result.Add(new DataFormAttributeOption(item.Name, item.DisplayName));
            }

            #endregion

            #region Liste des attributs affich

            // Si creation
            if (_currentMode == DataForm.FormBoxMode.Insert) _displayedSection = BaseObjectBoxSection.General;

            // Generalits
            List<DataFormAttribute> attributeViewerAttributes = null;
            // The Insert check above has already rewritten _displayedSection, so a new object
            // always opens on General, and DisplayedSection reads General afterwards.
            if (_displayedSection == BaseObjectBoxSection.General)
            {
                // Attributs d'affichage
                attributeViewerAttributes = new List<DataFormAttribute>
                {
                    new DataFormAttribute()
                    {
                        // Title takes the initial focus and, like Description, carries the culture
                        // options and the current culture as "CurrentKey".
                        Name = "Title",
                        BoundDataField = "Title",
                        Text = "Title",
                        Width = "280",
                        ControlType = this._isGlobalEditionPossible ? raldelio.data.controls.DataControlType.GlobalObjectEditor : raldelio.data.controls.DataControlType.TextBox,
                        Options = result,
                        ControlOptions = new List<raldelio.data.objects.KeyValue>{ new raldelio.data.objects.KeyValue("CurrentKey", _currentUICulture)},
                        IsFocus = true,
                        IsReadOnly = _isReadOnly
                    },
                    new DataFormAttribute()
                    {
                        Name = "Description",
                        BoundDataField = "Description",
                        Text = "Description",
                        Width = "280",
                        ControlType =  this._isGlobalEditionPossible ? raldelio.data.controls.DataControlType.GlobalObjectEditor : raldelio.data.controls.DataControlType.MemoTextBox,
                        Options =  result,
                        ControlOptions = new List<raldelio.data.objects.KeyValue>{ new raldelio.data.objects.KeyValue("CurrentKey", _currentUICulture)},
                        IsReadOnly = _isReadOnly
                    }
                };
            }
            // Dtails
            else if (_displayedSection == BaseObjectBoxSection.Details)
            {
                // Attributs d'affichage
                attributeViewerAttributes = new List<DataFormAttribute>
                {
                    new DataFormAttribute()
                    {
                        // Only Name follows the read-only flag; Id and both dates are forced
                        // read-only. Name is also the only field CheckValues validates.
                        Name = "Name",
                        BoundDataField = "Name",
                        Text = "Identifier",
                        Width = "280",
                        IsFocus = true,
                        IsReadOnly = _isReadOnly
                    },
                    new DataFormAttribute()
                    {
                        Name = "Id",
                        BoundDataField = "Id",
                        Text = "GUID",
                        Width = "250",
                        IsReadOnly = true
                    },
                    new DataFormAttribute()
                    {
                        Name = "CreationDate",
                        BoundDataField = "CreationDate",
                        Text = "Creation date",
                        IsReadOnly = true,
                        Width = "150"
                    },
                    new DataFormAttribute()
                    {
                        Name = "LastModificationDate",
                        BoundDataField = "LastModificationDate",
                        Text = "Last modification date",
                        IsReadOnly = true,
                        Width = "150"
                    }
                };
                // IsLocked is appended last and only when IsLockEditable is set, as a checkbox
                // that follows the read-only flag.
                if (this._isLockEditable) attributeViewerAttributes.Add(new DataFormAttribute() { Name = "IsLocked", BoundDataField = "IsLocked", Text = "Locked", IsReadOnly = _isReadOnly, ControlType = raldelio.data.controls.DataControlType.CheckBox });
            }
            // Rgles
            else if (_displayedSection == BaseObjectBoxSection.UserRules)
            {
                // Attributs d'affichage
                attributeViewerAttributes = new List<DataFormAttribute>
                {
                    new DataFormAttribute(){ Name = "Visibility", BoundDataField = "Visibility", Text = "Visibility", IsReadOnly = _isReadOnly, ControlType = raldelio.data.controls.DataControlType.TextBox}
                };
            }

            #endregion

            #region Param鑼es de l'attributeViewer

            // Every setting is pushed again on each Refresh, so property changes made after a
            // Refresh reach the form box only on the next one.
            this.ObjectFormBox1.LeftColumnWidth = this.LeftColumnWidth;
            // Each icon is a new BitmapImage loaded from a pack URI inside the pelviTec assembly,
            // rebuilt on every Refresh.
            this.ObjectFormBox1.ImageSourceSet = new FormBoxAttributeViewer.FormBoxAttributeViewer_ImageSourceSet()
            {
                Source_Edit = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_edit.png", UriKind.Absolute)),
                Source_Save = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_save.png", UriKind.Absolute)),
                Source_SaveCancel = new BitmapImage(new Uri(@"pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_saveCancel.png", UriKind.Absolute)),
            };
            // Culture, mode, edition mode and read-only flag are copied from this box's fields.
            this.ObjectFormBox1.CurrentUICulture = _currentUICulture;
            this.ObjectFormBox1.CurrentMode = _currentMode;
            this.ObjectFormBox1.EditionMode = _editionMode;
            this.ObjectFormBox1.IsReadOnly = _isReadOnly;

            #endregion

            // Object and attributes go in last, after every setting above is assigned. A section
            // value outside the three enum members leaves the list null here.
            ObjectFormBox1.SetObject(_object, attributeViewerAttributes);

            #endregion
        }

        #region Events call

        /// <summary>
        /// With no subscriber the callback does nothing; otherwise the attribute and its TaskLog
        /// are passed through unchanged.
        /// </summary>
        private void ObjectFormBox1_OnAttributeUpdating(DataFormAttribute e, raldelio.system.tracking.TaskLog result)
        {
            if (OnAttributeUpdating == null) return;
            OnAttributeUpdating(e, result);
        }

        /// <summary>
        /// Same relay for the updated callback, with the same null check.
        /// </summary>
        private void ObjectFormBox1_OnAttributeUpdated(DataFormAttribute e, raldelio.system.tracking.TaskLog result)
        {
            if (OnAttributeUpdated == null) return;
            OnAttributeUpdated(e, result);
        }

        #endregion

        /// <summary>
        /// Teste les valeurs
        /// </summary>
        /// <returns>Retourne Vrai si les valeurs sont valides</returns>
        public raldelio.system.tracking.TaskLog CheckValues()
        {
            #region Initialisations des variables

            // An empty log means every checked value passed; errors are appended, never thrown.
            raldelio.system.tracking.TaskLog result = new raldelio.system.tracking.TaskLog();

            #endregion

            #region Mmoriser toutes les informations

            // Rcupra9tion des chanps complts
            foreach (DataFormAttribute attributeViewerAttribute in ObjectFormBox1.DataForm.Attributes)
            {
                // Matching is on the lower-cased attribute Name, so "Name" and "name" both reach
                // the same case.
                switch (attributeViewerAttribute.Name.ToLower())
                {
                    case "name":
                        // Name is checked only while Details is displayed, because only that
                        // section builds a "Name" attribute.
                        if (_displayedSection == BaseObjectBoxSection.Details)
                        {
                            string name = attributeViewerAttribute.GetValue();
                            // A null or empty name gives a VeryHigh error. Otherwise
                            // StringHelper.CheckNameFormat is called with the argument 50, and a
                            // false result gives a second kind of VeryHigh error.
                            if (name == null || name == "") result.AddTaskError("Name empty.", raldelio.system.tracking.TaskResult.TaskResultCriticality.VeryHigh, "pelviTec");
                            else
                            {
                                if (!raldelio.data.strings.StringHelper.CheckNameFormat(name, 50)) result.AddTaskError("Invalid name format.", raldelio.system.tracking.TaskResult.TaskResultCriticality.VeryHigh, "pelviTec");
                            }
                        }
                        break;
                    // Every other attribute passes without checks.
                    default:
                        break;
                }
            }

            #endregion

            // The caller decides what to do with the collected errors.
            return result;
        }

        #endregion
    }
}

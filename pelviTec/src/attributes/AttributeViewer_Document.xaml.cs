using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using raldelio.business.universe;
using raldelio.data.information;
using raldelio.data.objects;
using pbl_bizLibBpm_blb.classes.actions;
using pelviTec.main;

namespace pelviTec.controls.attributes
{
    /// <summary>
    /// Viewer of a document attribute: the carrier part (a repository file or an e-mail viewer,
    /// after the attribute's carrier kind), then the format and schema sections. The carrier
    /// viewers write their value back through UpdateObjectAttributeValue and report a finished
    /// change through TriggerChange.
    /// </summary>
    public partial class AttributeViewer_Document : UserControl
    {
        public delegate void SchemaUpdatedEventHandler(object sender, ObjectAttribute aObjectAttribute);

        public event SchemaUpdatedEventHandler OnSchemaUpdated;

        ObjectAttribute myObjectAttribute;
        AttributeViewer_Document_RepositoryFile myRepositoryFileViewer;
        AttributeViewer_Document_Email myEmailViewer;

        public MainController MainController { get; set; }
        public BusinessUniverse BusinessUniverse { get; set; }
        public BpmActionProfile ActionProfile { get; set; }
        public InformationSpecificationLevel SpecificationLevel { get; set; }
        public AttributeViewerHandler.EditionMode CurrentEditionMode { get; set; }
        public bool IsAttributeOptionConsidered { get; set; }
        public List<AttributeViewerHandler.Option> Options { get; set; }
        public string DefaultFolderPath { get; set; }

        public AttributeViewer_Document()
        {
            Options = new List<AttributeViewerHandler.Option>();
            DefaultFolderPath = "";
            InitializeComponent();
        }

        /// <summary>
        /// Setting the attribute builds the carrier viewer for its carrier kind and shows it.
        /// </summary>
        public ObjectAttribute ObjectAttribute
        {
            get { return myObjectAttribute; }
            set
            {
                myObjectAttribute = value;
                myRepositoryFileViewer = null;
                myEmailViewer = null;

                if (myObjectAttribute != null && myObjectAttribute.InformationCarrierKind == InformationCarrier.InformationCarrierKind.Email)
                    ContentControl_Carrier.Content = myEmailViewer = new AttributeViewer_Document_Email(this);
                else if (myObjectAttribute != null)
                    ContentControl_Carrier.Content = myRepositoryFileViewer = new AttributeViewer_Document_RepositoryFile(this);
                else
                    ContentControl_Carrier.Content = null;

                Refresh();
            }
        }

        public void Refresh()
        {
            Grid_Format.Visibility = Options.Contains(AttributeViewerHandler.Option.HideFormatSection) ? Visibility.Collapsed : Visibility.Visible;
            Grid_Schema.Visibility = Options.Contains(AttributeViewerHandler.Option.HideSchemaSection) ? Visibility.Collapsed : Visibility.Visible;
            Button_UpdateSchema.IsEnabled = myObjectAttribute != null;

            if (myRepositoryFileViewer != null)
            {
                myRepositoryFileViewer.Initialize();
                myRepositoryFileViewer.Refresh();
            }
            if (myEmailViewer != null)
            {
                myEmailViewer.Initialize();
                myEmailViewer.Refresh();
            }
        }

        /// <summary>
        /// Stores the carrier viewer's object as the attribute's value.
        /// </summary>
        public void UpdateObjectAttributeValue()
        {
            if (myObjectAttribute == null)
                return;

            if (myRepositoryFileViewer != null)
                myObjectAttribute.SetValue(myRepositoryFileViewer.GetRepositroyFile());
            else if (myEmailViewer != null)
                myObjectAttribute.SetValue(myEmailViewer.GetEmail());
        }

        /// <summary>
        /// A change is complete: the format is detected again (unless the options say not to)
        /// and the listeners of the schema are told.
        /// </summary>
        public void TriggerChange()
        {
            if (!Options.Contains(AttributeViewerHandler.Option.DoNotAutomaticallyAutoDetect))
                DetectFormat();

            if (!Options.Contains(AttributeViewerHandler.Option.DoNotAutomaticallyUpdateSchema) && OnSchemaUpdated != null)
                OnSchemaUpdated(this, myObjectAttribute);
        }

        void DetectFormat()
        {
            if (myRepositoryFileViewer != null)
                myRepositoryFileViewer.DetectFormat();
            if (myEmailViewer != null)
                myEmailViewer.DetectFormat();
        }

        private void Button_UpdateSchema_Click(object sender, RoutedEventArgs e)
        {
            DetectFormat();
            Refresh();

            if (OnSchemaUpdated != null)
                OnSchemaUpdated(this, myObjectAttribute);
        }
    }
}

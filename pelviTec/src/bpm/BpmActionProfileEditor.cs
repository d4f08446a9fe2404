using System.Collections.Generic;
using System.Windows.Controls;

using raldelio.data.objects;
using pbl_bizLibBpm_blb.classes.actions;
using pelviTec.controls.attributes;
using pelviTec.main;

namespace pelviTec.controls.bpm
{
    /// <summary>
    /// Editor of an action profile's inputs: one attribute viewer per input of the profile's
    /// business task, as AttributeViewerHandler builds it. The document viewers call
    /// Refresh(false) when their schema changes.
    /// </summary>
    public class BpmActionProfileEditor : UserControl
    {
        StackPanel myStackPanel = new StackPanel();

        public MainController MainController { get; set; }
        public BpmActionProfile ActionProfile { get; set; }

        public BpmActionProfileEditor()
        {
            Content = new ScrollViewer() { Content = myStackPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Rebuilds the viewers when aIsRebuilt is true or none exist yet; otherwise refreshes
        /// the existing ones.
        /// </summary>
        public void Refresh(bool aIsRebuilt)
        {
            if (aIsRebuilt || myStackPanel.Children.Count == 0)
            {
                myStackPanel.Children.Clear();
                if (ActionProfile == null || ActionProfile.BusinessTask == null)
                    return;

                foreach (ObjectAttribute lInput in ActionProfile.BusinessTask.Inputs)
                {
                    UserControl lViewer = AttributeViewerHandler.GetAttributeViewer(MainController, lInput,
                        AttributeViewerHandler.EditionMode.DefineSettings, true, new List<AttributeViewerHandler.Option>(), ActionProfile, this);
                    if (lViewer != null)
                        myStackPanel.Children.Add(lViewer);
                }
                return;
            }

            foreach (UserControl lViewer in myStackPanel.Children)
            {
                if (lViewer is AttributeViewer_Document)
                    ((AttributeViewer_Document)lViewer).Refresh();
                else if (lViewer is AttributeViewer_DataSchema)
                    ((AttributeViewer_DataSchema)lViewer).Refresh();
            }
        }
    }
}

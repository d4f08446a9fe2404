/*
 * A user control that keeps a MainController and redraws through Refresh. The controller
 * constructor and Initialize both store the controller before calling Refresh, and Initialize
 * first empties StackPanel_Root so that a repeated call starts from a blank panel.
 */
using System.Windows;
using System.Windows.Controls;
using pelviTec.main;

namespace pelviTec.controls.bpm
{
    public partial class BpmEngineViewer : UserControl
    {
        MainController iMainController;



        public BpmEngineViewer()
        {
            InitializeComponent();
        }

        public BpmEngineViewer(MainController aMainController)
            :this()
        {
            iMainController = aMainController;
            Refresh();
        }


        public void Initialize(MainController aMainController)
        {
            StackPanel_Root.Children.Clear();
            iMainController = aMainController;
            Refresh();
        }



        public void Refresh()
        {
        }
    }
}

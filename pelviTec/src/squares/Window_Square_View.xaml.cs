/*
 * Shows one extension's details in a window owned by the main window, fills every text from the
 * ExtensionReference in Refresh, and decides which action button appears. The constructor stores
 * the reference, kind and controller before InitializeComponent and Refresh, because Refresh reads
 * them. A click on Create project or Install records the choice in ResultKind and closes the
 * window. Any other way of closing leaves ResultKind at None, so the caller reads it once the
 * window is gone.
 */
using System.Windows;

using sydeVan.projects.extensions;
using pelviTec.main;

namespace pelviTec.controls.squares
{
    /// <summary>
    /// Details of an extension: its presentation and its pricing, each in a tab (the one given
    /// is shown first). With the CreateProjectOrInstall kind the window offers "Create project"
    /// for a local file and "Install" for an http one, as the tile does; ResultKind tells the
    /// caller which was chosen.
    /// </summary>
    public partial class Window_Square_View : Window
    {
        public enum Window_Square_View_Kind { Standard, CreateProjectOrInstall }
        public enum Window_Square_View_Section { Presentation, Pricing }
        public enum Window_Square_View_ResultKind { None, CreateProject, Install }

        ExtensionReference extensionReference;
        Window_Square_View_Kind kind;

        public MainController MainController { get; private set; }
        public Window_Square_View_ResultKind ResultKind { get; private set; }

        public Window_Square_View(MainController aMainController, ExtensionReference aExtensionReference, Window_Square_View_Kind aKind, Window_Square_View_Section aSection)
        {
            MainController = aMainController;
            extensionReference = aExtensionReference;
            kind = aKind;
            // Reset here so that closing with the Close button or the title bar reports that no
            // action was chosen.
            ResultKind = Window_Square_View_ResultKind.None;

            InitializeComponent();

            if (aMainController != null)
                Owner = aMainController.MainWindow;
            // Any section other than Pricing opens on the presentation tab.
            TabControl_Sections.SelectedItem = (aSection == Window_Square_View_Section.Pricing) ? TabItem_Pricing : TabItem_Presentation;

            Refresh();
        }

        public void Refresh()
        {
            // Without a controller, the labels are requested with "*" as the language.
            string lLanguage = MainController == null ? "*" : MainController.UserPreferenceStatement.CurrentUICultureName;
            bool lHasFile = extensionReference != null && extensionReference.FileName != null;

            Label_Title.Content = extensionReference == null ? "" : extensionReference.GetTitleLabel(lLanguage, "*");
            TextBlock_Description.Text = extensionReference == null ? "" : extensionReference.Description.GetLabel(lLanguage, "*");
            TextBlock_Version.Text = extensionReference == null ? "" : "Version: " + extensionReference.Version;
            TextBlock_Author.Text = extensionReference == null ? "" : "Author: " + extensionReference.Author;
            TextBlock_InformationUrl.Text = extensionReference == null ? "" : extensionReference.InformationUrl;
            TextBlock_Price.Text = extensionReference == null ? "" : extensionReference.Price;
            TextBlock_PurchaseUrl.Text = extensionReference == null ? "" : extensionReference.PurchaseUrl;

            Button_CreateProject.Visibility = (kind == Window_Square_View_Kind.CreateProjectOrInstall) && lHasFile && !extensionReference.FileName.ToLower().StartsWith("http") ? Visibility.Visible : Visibility.Collapsed;
            Button_Install.Visibility = (kind == Window_Square_View_Kind.CreateProjectOrInstall) && lHasFile && extensionReference.FileName.ToLower().StartsWith("http") ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Button_CreateProject_Click(object sender, RoutedEventArgs e)
        {
            ResultKind = Window_Square_View_ResultKind.CreateProject;
            Close();
        }

        private void Button_Install_Click(object sender, RoutedEventArgs e)
        {
            ResultKind = Window_Square_View_ResultKind.Install;
            Close();
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

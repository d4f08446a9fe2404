/*
 * A selectable tile for one extension reference, which can also stand for the "install more
 * modules" entry when the reference is null. Refresh rebuilds everything shown from the reference,
 * the selection flags and the layout kind, so callers set those properties and then call Refresh.
 * Selection can change through the check box, a click on the button, or a mouse press on the tile
 * in Direct mode, and each path goes through IsSelected. The host learns of selection, clicks,
 * create or install requests and tutorial opening through the public EventHandler fields.
 */
using raldelio.data.strings;
using sydeVan.projects.extensions;
using pelviTec.main;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using raldelio.data.objects;

namespace pelviTec.controls.squares
{
    public partial class SquareReferenceBox : UserControl
    {
        public enum SquareReferenceBoxSelectionMode { None, View, Direct, CheckBox }
        public enum SquareReferenceBoxKind { Standard, List }
        public enum SquareReferenceBoxHighlightMode { None, Title, Description }
        public enum SquareReferenceBoxTutorialExecutionMode { None, Manual, Automatic }
        
        /// <summary>
        /// Plain delegate fields, not events, so any holder can assign or invoke them; each is
        /// checked for null before use.
        /// </summary>
        public EventHandler OnRightClicked;
        public EventHandler OnSelected;
        public EventHandler OnUnselected;
        public EventHandler OnCreateProjectRequested;
        public EventHandler OnInstallRequested;
        public EventHandler OnClick;
        public EventHandler OnTutorialOpening;

        private ExtensionReference extensionReference = null;
        /// <summary>
        /// Fixed here and never changed; Refresh passes it to the label lookups.
        /// </summary>
        private string language = "en";
        private bool isSelected = false;
        private SquareReferenceBoxHighlightMode highlightMode = SquareReferenceBoxHighlightMode.None;
        private SquareReferenceBoxTutorialExecutionMode tutorialExecutionMode = SquareReferenceBoxTutorialExecutionMode.None;
        Window_Square_View.Window_Square_View_Kind viewerKind = Window_Square_View.Window_Square_View_Kind.Standard;
        SquareReferenceBoxKind kind = SquareReferenceBoxKind.Standard;

        public MainController MainController { get; set; }
        public SquareReferenceBoxSelectionMode SelectionMode { get; set; }
        public bool IsViewDetailShowed { get; set; }
        public bool IsShowVersion { get; set; }
        public SquareReferenceBoxTutorialExecutionMode IsShowTutorialLink { get; set; }
        public SquareReferenceBoxHighlightMode HighlightMode { get => highlightMode; set => highlightMode = value; }
        public SquareReferenceBoxTutorialExecutionMode TutorialExecutionMode { get => tutorialExecutionMode; set => tutorialExecutionMode = value; }
        public Window_Square_View.Window_Square_View_Kind ViewerKind { get => viewerKind; set => viewerKind = value; }
        public SquareReferenceBoxKind Kind { get => kind; set => kind = value; }
        public ExtensionReference ExtensionReference => extensionReference;
        
        /// <summary>
        /// Refresh runs only when the value actually changes, but OnSelected or OnUnselected fires
        /// on every assignment, including one that repeats the current value.
        /// </summary>
        public Boolean IsSelected {
            get => isSelected;
            set {
                if (isSelected != value)
                {
                    isSelected = value;
                    Refresh();
                }

                if (OnSelected != null && isSelected) OnSelected(this, null);
                if (OnUnselected != null && !isSelected) OnUnselected(this, null);
            }
        }

        public SquareReferenceBox()
        {
            // The value equals the default false, so the setter skips Refresh here; assigning true
            // would call Refresh before InitializeComponent has created the named controls.
            IsSelected = false;
            SelectionMode = SquareReferenceBoxSelectionMode.CheckBox;

            this.InitializeComponent();
        }

        public SquareReferenceBox(ExtensionReference aBusinessExtensionReference) : this()
        {
            this.Initialize(aBusinessExtensionReference);
        }

        /// <summary>
        /// Stores the reference only; nothing is shown until Refresh is called.
        /// </summary>
        public void Initialize(ExtensionReference aBusinessExtensionReference)
        {
            this.extensionReference = aBusinessExtensionReference;
        }

        /// <summary>
        /// Handlers are detached first and reattached only when their mode applies, so repeated
        /// Refresh calls never attach the same handler twice.
        /// </summary>
        public void Refresh()
        {
            AccessText_Title.MouseEnter -= this.AccessText_MouseEnter;
            AccessText_Description.MouseEnter -= this.AccessText_MouseEnter;
            AccessText_Title.MouseLeave -= this.AccessText_MouseLeave;
            AccessText_Description.MouseLeave -= this.AccessText_MouseLeave;
            this.MouseDown -= this.SquareReferenceBox_MouseDown;

            if (IsViewDetailShowed)
            {
                AccessText_Title.MouseEnter += this.AccessText_MouseEnter;
                AccessText_Description.MouseEnter += this.AccessText_MouseEnter;
                AccessText_Title.MouseLeave += this.AccessText_MouseLeave;
                AccessText_Description.MouseLeave += this.AccessText_MouseLeave;
            }
            // Only Direct mode lets a mouse press anywhere on the tile toggle selection.
            if (SelectionMode == SquareReferenceBoxSelectionMode.Direct) this.MouseDown += this.SquareReferenceBox_MouseDown;

            Button_CreateProject.Visibility = (viewerKind == Window_Square_View.Window_Square_View_Kind.CreateProjectOrInstall) && (extensionReference != null) && (extensionReference.FileName != null) && (!extensionReference.FileName.ToLower().StartsWith("http")) ?   Visibility.Visible : Visibility.Collapsed;
            Button_Install.Visibility = (viewerKind == Window_Square_View.Window_Square_View_Kind.CreateProjectOrInstall) && (extensionReference != null) && (extensionReference.FileName != null) && (extensionReference.FileName.ToLower().StartsWith("http")) ?   Visibility.Visible : Visibility.Collapsed;

            // Standard is a fixed 268 by 248 tile whose border is 18 smaller each way, with the
            // check box centred in row 4.
            if (kind == SquareReferenceBoxKind.Standard)
            {
                MyButton.Width = 268;
                MyBorder.Width = 250;
                MyButton.Height = 248;
                MyBorder.Height = 230;

                MyGrid.Margin = new Thickness(10, 7, 10, 17);
                MyGrid.RowDefinitions[1].Height = new GridLength(71);
                CheckBox_IsSelected.Margin = new Thickness(0, 0, 0, 0);
                CheckBox_IsSelected.VerticalAlignment = VerticalAlignment.Center;
                CheckBox_IsSelected.HorizontalAlignment = HorizontalAlignment.Center;

                Grid.SetRow(CheckBox_IsSelected, 4);
                Grid.SetColumn(CheckBox_IsSelected, 1);
                Grid.SetRowSpan(CheckBox_IsSelected, 1);

                Label_Title.Margin = new Thickness(0, 0, 0, 12);

                Grid.SetRow(Image_Registrable, 2);
                Grid.SetRowSpan(Image_Registrable, 1);
                Grid.SetRow(Image_Validated, 2);
                Grid.SetRowSpan(Image_Validated, 1);
            }

            // List follows the control's own Width, with a border 8 narrower, and puts the check
            // box and badges on the left across rows 0 to 3.
            if (kind == SquareReferenceBoxKind.List)
            {
                MyButton.Width = this.Width;
                MyBorder.Width = this.Width-8;
                MyButton.Height = 128;
                MyBorder.Height = 120;

                MyGrid.Margin = new Thickness(10, 7, 10, 7);
                MyGrid.RowDefinitions[1].Height = new GridLength(38);
                CheckBox_IsSelected.Margin = new Thickness(0, 2, 15, 0);
                CheckBox_IsSelected.VerticalAlignment = VerticalAlignment.Top;
                CheckBox_IsSelected.HorizontalAlignment = HorizontalAlignment.Left;

                Grid.SetRow(CheckBox_IsSelected, 0);
                Grid.SetColumn(CheckBox_IsSelected, 0);
                Grid.SetRowSpan(CheckBox_IsSelected, 4);

                Label_Title.Margin = new Thickness(0, 0, 0, 8);

                Grid.SetRow(Image_Registrable, 0);
                Grid.SetRowSpan(Image_Registrable, 4);
                Grid.SetRow(Image_Validated, 0);
                Grid.SetRowSpan(Image_Validated, 4);
            }

            // Handlers are detached while IsChecked is synced so the programmatic change does not
            // reenter IsSelected and fire the selection events a second time.
            CheckBox_IsSelected.Checked -= this.CheckBox_IsSelected_Checked;
            CheckBox_IsSelected.Unchecked -= this.CheckBox_IsSelected_Unchecked;
            CheckBox_IsSelected.IsChecked = IsSelected;
            CheckBox_IsSelected.Checked += this.CheckBox_IsSelected_Checked;
            CheckBox_IsSelected.Unchecked += this.CheckBox_IsSelected_Unchecked;

            // A null reference is the catalogue entry and a null ProjectId is the empty project;
            // only a real project reads its labels, with the description cut to 120 characters.
            if (extensionReference == null)
            {
                AccessText_Title.Text = "Install more modules...";
                AccessText_Description.Text = "Use more modules from our catalogue.";
            }
            else if (extensionReference.ProjectId == null)
            {
                AccessText_Title.Text = "Empty project";
                AccessText_Description.Text = "This project comes with no settings.";
            }
            else
            {
				AccessText_Title.Text = extensionReference.GetTitleLabel(language, "*");
				AccessText_Description.Text = StringHelper.GetShortString(extensionReference.GetDescriptionLabel(language, "*"), 120, true);
            }
                                    
            // At most one badge shows: Validated when activated, otherwise Registrable when
            // registrable.
            Image_Registrable.Visibility = Visibility.Collapsed;
            Image_Validated.Visibility = Visibility.Collapsed;
            if (extensionReference != null && extensionReference.IsActivated)
                Image_Validated.Visibility = Visibility.Visible;
            else
            {
                //app nao esta verificada porque nao esta activada - é registravel?
                if (extensionReference != null && extensionReference.IsRegistrable)
                    Image_Registrable.Visibility = Visibility.Visible;
            }

            // Hidden rather than Collapsed, so the check box keeps its grid space in the other
            // modes.
            CheckBox_IsSelected.Visibility = SelectionMode == SquareReferenceBoxSelectionMode.CheckBox ? Visibility.Visible : Visibility.Hidden;

            // Style precedence is read-only mode, then selected, then highlighted when Create
            // project is offered, then normal.
            if (SelectionMode == SquareReferenceBoxSelectionMode.None) MyButton.Style = (Style)Application.Current.Resources["Button_Square_ReadOnly"];
            else if (IsSelected) MyButton.Style = (Style)Application.Current.Resources["Button_Square_Selected"];
            else if (Button_CreateProject.Visibility == Visibility.Visible) MyButton.Style = (Style)Application.Current.Resources["Button_Square_Highlighted"];
            else MyButton.Style = (Style)Application.Current.Resources["Button_Square_Normal"];

            // Fonts are reset first so a previous highlight does not carry over; the bold text is
            // set to 14 against 14.2 for normal text.
            AccessText_Title.FontWeight = AccessText_Description.FontWeight = FontWeights.Normal;
            AccessText_Title.FontSize = 14.2;
            AccessText_Description.FontSize = 14.2;
            switch (highlightMode)
            {
                case SquareReferenceBoxHighlightMode.Title: AccessText_Title.FontWeight = FontWeights.Bold; AccessText_Title.FontSize = 14; break;
                case SquareReferenceBoxHighlightMode.Description: AccessText_Description.FontWeight = FontWeights.Bold; AccessText_Description.FontSize = 14; break;
            }

            if (IsShowVersion)
            {
                // Expects a non-null reference whenever IsShowVersion is true.
                AccessText_Version.Content = string.Format("v {0}", extensionReference.Version);
                AccessText_Version.Visibility = Visibility.Visible;
            }
            else
                AccessText_Version.Visibility = Visibility.Hidden;

            // MainController is only consulted in Manual mode, because the && stops before the
            // call otherwise.
            TextBlock_OpenTutorial.Visibility = (tutorialExecutionMode == SquareReferenceBoxTutorialExecutionMode.Manual) && !string.IsNullOrEmpty(MainController.GetTutorialProjectFilePath(extensionReference)) ? Visibility.Visible : Visibility.Collapsed;
        }

       
        /// <summary>
        /// Opens the viewer modally on its presentation section and refreshes the tile after it
        /// closes; the viewer's result then becomes a create or install request to the host.
        /// </summary>
        public void ShowDetails()
        {
            // Without a controller there is nothing to open the viewer with, so the call does
            // nothing.
            if (MainController == null) return;

            var w = new Window_Square_View(MainController, extensionReference, viewerKind, Window_Square_View.Window_Square_View_Section.Presentation);
            w.ShowDialog();
            Refresh();

            switch (w.ResultKind)
            {
                case Window_Square_View.Window_Square_View_ResultKind.CreateProject:
                    if (OnCreateProjectRequested != null) OnCreateProjectRequested(this, null);
                    break;
                case Window_Square_View.Window_Square_View_ResultKind.Install:
                    if (OnInstallRequested != null) OnInstallRequested(this, null);
                    break;
            }
        }

        private void Hyperlink_MouseEnter(object sender, System.EventArgs e)
        {
            ((Hyperlink)sender).TextDecorations = TextDecorations.Underline;
        }

        private void Hyperlink_MouseLeave(object sender, System.EventArgs e)
        {
            ((Hyperlink)sender).TextDecorations = null;
        }

        /// <summary>
        /// Marking the event handled keeps the check box's Checked event from routing further up.
        /// </summary>
        private void CheckBox_IsSelected_Checked(object sender, RoutedEventArgs e)
        {
            IsSelected = true;
            e.Handled = true;
        }

        private void CheckBox_IsSelected_Unchecked(object sender, RoutedEventArgs e)
        {
            IsSelected = false;
            e.Handled = true;
        }

        /// <summary>
        /// A left press on the title opens details and stops the press from reaching the button
        /// underneath.
        /// </summary>
        private void Label_Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            ShowDetails();
            e.Handled = true;
        }

        /// <summary>
        /// Runs for clicks on the button surface; clicks that start on the check box are left to
        /// its own Checked and Unchecked handlers so selection is not toggled twice.
        /// </summary>
        private void MyButton_Click(object sender, RoutedEventArgs e)
        {
            //caso a seleção seja pelo CheckBox, não faz sentido que o botao seja "clickable"
            if (e.OriginalSource is CheckBox) return;

            // Only Direct and CheckBox modes toggle selection here, yet OnClick is raised in every
            // mode.
            if (SelectionMode != SquareReferenceBoxSelectionMode.None && SelectionMode != SquareReferenceBoxSelectionMode.View)
                IsSelected = !IsSelected;

            if (OnClick != null)
                OnClick(this, e);
        }

        /// <summary>
        /// Opens the viewer straight on its pricing section, always as the Standard kind, and does
        /// not refresh the tile afterwards.
        /// </summary>
        private void Image_MouseDown(object sender, RoutedEventArgs e)
        {
            new Window_Square_View(MainController, extensionReference, Window_Square_View.Window_Square_View_Kind.Standard, Window_Square_View.Window_Square_View_Section.Pricing).ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Title and description underline together, whichever of the two the pointer enters.
        /// </summary>
        private void AccessText_MouseEnter(object sender, MouseEventArgs e)
        {
            AccessText_Title.TextDecorations = AccessText_Description.TextDecorations = System.Windows.TextDecorations.Underline;
        }

        private void AccessText_MouseLeave(object sender, MouseEventArgs e)
        {
            AccessText_Title.TextDecorations = AccessText_Description.TextDecorations = null;
        }

        /// <summary>
        /// Attached by Refresh in Direct mode; it runs on any mouse button press, raises
        /// OnRightClicked with the original args and then toggles selection.
        /// </summary>
        private void SquareReferenceBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnRightClicked != null)
                OnRightClicked(sender, e);

            IsSelected = !IsSelected;
            // When the box itself raised the event it is left unhandled, so the press keeps
            // routing.
            if (sender == this) return;

            e.Handled = true;
        }

        /// <summary>
        /// Forwards the button's routed args to the host, unlike ShowDetails, which passes null.
        /// </summary>
        private void Button_CreateProject_Click(object sender, RoutedEventArgs e)
        {
            if (OnCreateProjectRequested == null) return;
            OnCreateProjectRequested(this, e);
        }

        private void Button_Install_Click(object sender, RoutedEventArgs e)
        {
            if (OnInstallRequested == null) return;
            OnInstallRequested(this, e);
        }

        /// <summary>
        /// Shown only when Refresh found a tutorial path; opening it is left to the host.
        /// </summary>
        private void Hyperlink_OpenTutorial_Click(object sender, RoutedEventArgs e)
        {
            if (OnTutorialOpening == null) return;
            OnTutorialOpening(this, e);
        }
    }
}

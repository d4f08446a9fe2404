/*
 * Displays one resource file name as a shortened title with select, edit and delete images, and
 * reports changes through the OnResourceChanged delegate. Initialize stores the name and calls
 * Refresh, which sets the title and the images' visibility from the name, IsReadOnly and
 * MainController. MainController and IsReadOnly must be set before Refresh for their effect to
 * show. Selecting opens Window_SelectResource and deleting clears the name; both refresh before
 * raising the delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using raldelio.data.strings;

using pelviTec.main;

namespace pelviTec.controls.resources
{
  public partial class ResourceBox : UserControl
  {
    /// <summary>
    /// Invoked with the new file name as sender, which is null after a delete.
    /// </summary>
    public EventHandler OnResourceChanged;

    public MainController MainController { get; set; }
    public string FileName
    {
      get { return _fileName; }
      set { _fileName = value; }
    }
    public bool IsReadOnly
    {
      get { return _isReadOnly; }
      set { _isReadOnly = value; }
    }

    private string _fileName = null;
    private bool _isReadOnly = false;

    public ResourceBox()
    {
      InitializeComponent();
    }

    public ResourceBox(string aFileName)
      : this()
    {
      Initialize(aFileName);
    }

    public void Initialize(string aFileName)
    {
      _fileName = aFileName;
      Refresh();
    }

    #region Control-Funktions
    public void Refresh()
    {
      if (_fileName != null)
      {
        // Names over 120 characters are cut short, with dots added.
        TextBox_Title.Text = StringHelper.GetShortString(_fileName, 120, aDotAdded: true);
      }
      else
      {
        TextBox_Title.Text = "";
      }

      Image_Delete.Visibility = _isReadOnly ? Visibility.Collapsed : Visibility.Visible;

      if (MainController != null)
      {
        Image_Edit.Visibility = MainController.HasSectionPanel("Project_Configuration_Resources") ? Visibility.Visible : Visibility.Collapsed;
      }

      // Keeps Select visible only if it already was and Edit is visible; this code never makes it
      // visible again once it is collapsed.
      Image_Select.Visibility = (Image_Select.Visibility == Visibility.Visible & Image_Edit.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
    }

    private void HyperLink_Hyperlink_MouseEnter(object sender, EventArgs e)
    {
      Hyperlink lHyperlink = (Hyperlink)sender;
      lHyperlink.TextDecorations = TextDecorations.Underline;
    }

    private void HyperLinkbtn_Mouseleave(object sender, EventArgs e)
    {
      Hyperlink lHyperlink = (Hyperlink)sender;
      lHyperlink.TextDecorations = null;
    }

    private void SelectResource_Click(object sender, RoutedEventArgs e)
    {
      // Selection is allowed only while the edit image is shown, and this check also covers the
      // double-click path.
      if (Image_Edit.Visibility != Visibility.Visible)
      {
        return;
      }

      Window_SelectResource lWindow_SelectResource = new Window_SelectResource(MainController, _fileName);

      var lDialog_result = lWindow_SelectResource.ShowDialog();

      // A dialog that was not confirmed leaves the file name and the delegate untouched.
      if (lWindow_SelectResource.IsEchaped)
      {
        return;
      }

      _fileName = lWindow_SelectResource.SelectedFileName;
      Refresh();

      if (OnResourceChanged != null)
      {
        OnResourceChanged(_fileName, e);
      }
    }

    private void DeleteResource_Click(object sender, RoutedEventArgs e)
    {
      _fileName = null;

      Refresh();

      if (OnResourceChanged == null)
      {
        return;
      }

      OnResourceChanged(_fileName, e);
    }

    private void EditResource_Click(object sender, RoutedEventArgs e)
    {
      MainController.ShowPanel("Project_Configuration_Resources");
    }

    private void TextBox_Title_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Reuses the select handler, so the delegate then receives null event args.
      SelectResource_Click(null, null);
    }
    #endregion
  }
}

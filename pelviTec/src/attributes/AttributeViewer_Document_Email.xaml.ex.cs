/*
 * Lets the user edit an Email value that belongs to the parent AttributeViewer_Document's object
 * attribute. The constructor stores the parent and reads the Email from the parent's
 * ObjectAttribute. Refresh copies the Email and reference state into the controls while their
 * handlers are detached. RefreshVisibilityAndEnablement shows or hides sections based on
 * specification levels, the parent's Options and whether a reference is set. Each event handler
 * changes myEmail or the attribute's ValueReference, mostly calls
 * myParent.UpdateObjectAttributeValue to write the change back, and then calls myParent.Refresh or
 * RefreshVisibilityAndEnablement.
 */
using raldelio.data.connections;
using raldelio.data.emails;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.references;
using raldelio.system.script;
using pelviTec.controls.connections;
using pelviTec.controls.references;
using pelviTec.main;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace pelviTec.controls.attributes
{
  /// <summary>
  /// Interaction logic for AttributeViewer_Document_Email.xaml
  /// </summary>
  public partial class AttributeViewer_Document_Email : UserControl
  {
    /// <summary>
    /// Owning document viewer; every handler reaches the attribute, options, main controller and
    /// format and schema combo boxes through it.
    /// </summary>
    private AttributeViewer_Document myParent= null;
    /// <summary>
    /// The Email taken from the parent's attribute in Initialize; handlers change this object in
    /// place before asking the parent to write the value back.
    /// </summary>
    private Email myEmail= null;

    /// <summary>
    /// Does not call InitializeComponent and leaves myParent and myEmail null, so GetEmail returns
    /// null and Initialize returns without doing anything.
    /// </summary>
    public AttributeViewer_Document_Email()
    {
    }

    public AttributeViewer_Document_Email(AttributeViewer_Document aAttributeViewer_Document)
    {
      // The parent has to be set before Initialize runs, because Initialize reads the attribute
      // through it.
      myParent= aAttributeViewer_Document;

      InitializeComponent();

      Initialize();
    }

    public Email GetEmail()
    {
      return myEmail;
    }

    public void DetectFormat()
    {
      if (myEmail== null)
        return;
    }

    public void Initialize()
    {
      if (myParent== null)
        return;
      if (myParent.ObjectAttribute== null)
        return;

      // The literal value is cast directly: a null value leaves myEmail null, and a non-null value
      // of another type throws InvalidCastException.
      myEmail= (Email)myParent.ObjectAttribute.GetValue(DataExpressionKind.Literal, null, null);
    }

    public void Refresh()
    {
      // Each control has its handler detached while its value is set and reattached afterwards;
      // otherwise the programmatic change would run the handler, write the value back and call
      // myParent.Refresh again.
      ComboBox_Connection.SelectionChanged-= ComboBox_Connection_SelectionChanged;
      ComboBox_Connection.SelectedItem= null;
      if (myEmail!= null)
      {
        foreach (ComboBoxItem CurrentComboBoxItem in ComboBox_Connection.Items)
        {
          // An empty list of available connection kinds shows every item; otherwise only items
          // whose Tag matches a name, ignoring case, are shown. For example, with ["Imap"] an item
          // tagged "IMAP" stays visible and the others collapse.
          CurrentComboBoxItem.Visibility= (myEmail.AvailableConnectionKindUniqueNames.Count== 0 || (CurrentComboBoxItem.Tag!= null && (myEmail.AvailableConnectionKindUniqueNames.Any(e=> e?.ToLower()== CurrentComboBoxItem.Tag.ToString().ToLower()))))? Visibility.Visible: Visibility.Collapsed;
        }
        // Selects the first item whose Tag equals ConnectionKindUniqueName, ignoring case; when
        // none matches, the check below falls back to index 0.
        ComboBox_Connection.SelectedItem= ComboBox_Connection.Items.Cast<ComboBoxItem>().Where(e=> e.Tag.ToString().ToLower()== myEmail.ConnectionKindUniqueName.ToLower()).FirstOrDefault();
      }
      if (ComboBox_Connection.SelectedItem== null)
        ComboBox_Connection.SelectedIndex=0;
      ComboBox_Connection.SelectionChanged+= ComboBox_Connection_SelectionChanged;

      ComboBox_Kind.SelectionChanged-= ComboBox_Kind_SelectionChanged;
      ComboBox_Kind.SelectedItem= null;
      if (myEmail!= null)
      {
        foreach (ComboBoxItem CurrentComboBoxItem in ComboBox_Kind.Items)
        {
          // Unlike the connection list, an empty AvailableObjectKinds collapses every kind item,
          // because this test has no empty-list case.
          CurrentComboBoxItem.Visibility= (CurrentComboBoxItem.Tag!= null && (myEmail.AvailableObjectKinds.Any(e=> e.ToString().ToLower()== CurrentComboBoxItem.Tag.ToString().ToLower()))) ? Visibility.Visible: Visibility.Collapsed;
        }
        ComboBox_Kind.SelectedItem= ComboBox_Kind.Items.Cast<ComboBoxItem>().Where(e=> e.Tag.ToString().ToLower()== myEmail.ObjectKind.ToString().ToLower()).FirstOrDefault();
      }
      if (ComboBox_Kind.SelectedItem== null)
        ComboBox_Kind.SelectedIndex=0;
      ComboBox_Kind.SelectionChanged+= ComboBox_Kind_SelectionChanged;

      CheckBox_Path_IsReferenced.Checked-= CheckBox_Path_IsReferenced_Checked;
      CheckBox_Path_IsReferenced.Unchecked-= CheckBox_Path_IsReferenced_Unchecked;
      // The check box mirrors whether the attribute currently has a ValueReference.
      CheckBox_Path_IsReferenced.IsChecked= (myParent.ObjectAttribute!= null && myParent.ObjectAttribute.ValueReference!= null);
      CheckBox_Path_IsReferenced.Checked+= CheckBox_Path_IsReferenced_Checked;
      CheckBox_Path_IsReferenced.Unchecked+= CheckBox_Path_IsReferenced_Unchecked;

      ComboBox_Reference.SelectionChanged -= ComboBox_Reference_SelectionChanged;
      ComboBox_Reference.SelectedItem = null;
      // Selects the item whose Tag spells the reference's SourceKind, ignoring case; with no
      // reference, or no match, index 0 is selected.
      if (myParent.ObjectAttribute != null && myParent.ObjectAttribute.ValueReference != null)
        ComboBox_Reference.SelectedItem = ComboBox_Reference.Items.Cast<ComboBoxItem>().Where(e => e.Tag.ToString().ToLower() == myParent.ObjectAttribute.ValueReference.SourceKind.ToString().ToLower()).FirstOrDefault();
      if (ComboBox_Reference.SelectedItem == null)
        ComboBox_Reference.SelectedIndex = 0;
      ComboBox_Reference.SelectionChanged += ComboBox_Reference_SelectionChanged;

      TextBox_EmailId.TextChanged-= TextBox_EmailId_TextChanged;
      TextBox_EmailId.Text= "";
      if (myEmail!= null)
      {
        // Only the Single kind carries a single id, so the text box stays empty for every
        // other kind.
        switch(myEmail.ObjectKind)
        {
          case InformationCarrier.InformationCarrierObjectKind.Single:
            TextBox_EmailId.Text= myEmail.EmailUniqueId;
            break;
        }
      }
      TextBox_EmailId.TextChanged+= TextBox_EmailId_TextChanged;

      ListBox_MultipleFiles.SelectionChanged-= ListBox_SelectionChanged;
      // The selected id is saved before the list is cleared so the same entry can be selected
      // again after the rebuild; an id that is no longer in EmailUniqueIds leaves nothing
      // selected.
      String LocalSelectedUniqueEmailIdentification= ListBox_MultipleFiles.SelectedItem!= null? ((ListBoxItem)ListBox_MultipleFiles.SelectedItem).Tag.ToString(): null;
      ListBox_MultipleFiles.Items.Clear();
      // The list is filled from EmailUniqueIds only when the kind is Single; for any other kind it
      // stays empty.
      if (myEmail!= null && myEmail.ObjectKind== InformationCarrier.InformationCarrierObjectKind.Single)
      {
        foreach (String CurrentEmailUniqueId in myEmail.EmailUniqueIds)
        {
          ListBox_MultipleFiles.Items.Add(new ListBoxItem()
          {
            Content= CurrentEmailUniqueId,
            Tag= CurrentEmailUniqueId,
          });
        }
        if (myEmail!= null)
        {
          ListBox_MultipleFiles.SelectedItem= ListBox_MultipleFiles.Items.Cast<ListBoxItem>().Where(e=> e.Tag!= null && e.Tag.ToString()== LocalSelectedUniqueEmailIdentification).FirstOrDefault();
        }
      }
      ListBox_MultipleFiles.SelectionChanged+= ListBox_SelectionChanged;

      return;
    }

    public void RefreshVisibilityAndEnablement()
    {
      // The connection section is shown only when the Email's connection-kind specification levels
      // include the parent's level; the option below can still hide it.
      Grid_Connection.Visibility= myEmail!= null && myEmail.ConnectionKindSpecificationLevels.Has(myParent.SpecificationLevel)? Visibility.Visible: Visibility.Collapsed;

      if (myParent.Options.Contains(AttributeViewerHandler.Option.HideConnectionSection))
        Grid_Connection.Visibility=Visibility.Collapsed;
      // Both configuration links share one visibility. They need an Email with a
      // ConnectionConfiguration, and a level that matches either the parent's level or Design. The
      // non-short-circuit | evaluates both Has calls.
      TextBlock_EditConfiguration.Visibility= TextBlock_SelectConfiguration.Visibility= myEmail!= null && (myEmail.ConnectionKindSpecificationLevels.Has(myParent.SpecificationLevel) | myEmail.ConnectionKindSpecificationLevels.Has(InformationSpecificationLevel.Design)) && myEmail.ConnectionConfiguration!= null? Visibility.Visible: Visibility.Collapsed;
      Image_EditConfiguration.Visibility= myParent.Options.Contains(AttributeViewerHandler.Option.DoNotAllowConnectionConfigurationLink)? Visibility.Collapsed: Visibility.Visible;

      // The kind section follows the same pattern as the connection section, but uses
      // ObjectKindSpecificationLevels.
      Grid_Kind.Visibility= (myEmail!= null && myEmail.ObjectKindSpecificationLevels.Has(myParent.SpecificationLevel))? Visibility.Visible: Visibility.Collapsed;
      if (myParent.Options.Contains(AttributeViewerHandler.Option.HideKindSection))
        Grid_Kind.Visibility= Visibility.Collapsed;

      CheckBox_Path_IsReferenced.Visibility = (myParent.ObjectAttribute != null && myParent.ObjectAttribute.IsReferenceable) ? Visibility.Visible : Visibility.Collapsed;
      if (myParent.Options.Contains(AttributeViewerHandler.Option.HideReferenceCheckBox))
        CheckBox_Path_IsReferenced.Visibility = Visibility.Collapsed;

      if (myParent.Options.Contains(AttributeViewerHandler.Option.HideKindComboBox))
        ComboBox_Kind.Visibility= Visibility.Collapsed;
      else
        ComboBox_Kind.Visibility= !CheckBox_Path_IsReferenced.IsChecked.Value? Visibility.Visible: Visibility.Collapsed;

      // The reference grid is tied to the attribute's ValueReference, not to the check box state.
      Grid_Reference.Visibility = myParent.ObjectAttribute != null && myParent.ObjectAttribute.ValueReference != null ? Visibility.Visible : Visibility.Collapsed;

      // The single and multiple path grids appear only when no reference grid is shown and the
      // Email's kind is Single.
      Grid_Path_Single.Visibility = Grid_Reference.Visibility == Visibility.Collapsed && myEmail != null && myEmail.ObjectKind == InformationCarrier.InformationCarrierObjectKind.Single ? Visibility.Visible : Visibility.Collapsed;
      Grid_Path_Multiple.Visibility = Grid_Reference.Visibility == Visibility.Collapsed && myEmail != null && myEmail.ObjectKind == InformationCarrier.InformationCarrierObjectKind.Single ? Visibility.Visible : Visibility.Collapsed;

      // Index 0 of the reference list is the default entry, so editing is enabled only for a later
      // source kind.
      Button_EditReference.IsEnabled = (ComboBox_Reference.SelectedIndex> 0);

      Image_MultipleAddFile.IsEnabled= true;
      if (Image_MultipleAddFile.IsEnabled)
        Image_MultipleAddFile.Source= new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_add.png"));
      else
        Image_MultipleAddFile.Source= new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_add_disabled.png"));

      // Removing needs a selected entry, and the icon switches to its disabled image when there is
      // none.
      Image_MultipleRemoveFile.IsEnabled= ListBox_MultipleFiles.SelectedItem!= null;
      if (Image_MultipleRemoveFile.IsEnabled)
        Image_MultipleRemoveFile.Source= new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete.png"));
      else
        Image_MultipleRemoveFile.Source= new BitmapImage(new Uri("pack://application:,,,/pelviTec;component/app_templates/default/mime_all/icon_delete_disabled.png"));

      ((ComboBoxItem)myParent.ComboBox_Format.Items[1]).Visibility= Visibility.Collapsed;
    }

    public void Enable(Boolean aIsEnabled)
    {
      // Setting IsEnabled on the control disables all of its child elements as well.
      IsEnabled= aIsEnabled;
    }

    public void DoubleClick()
    {
    }

    private void ComboBox_Connection_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      // The combo box Tag holds the connection kind name, and that name is stored as the Email's
      // ConnectionKindUniqueName.
      String LocalSelectedItem = ((ComboBoxItem)ComboBox_Connection.SelectedItem).Tag.ToString();
      if (myEmail != null)
      {
        myEmail.ConnectionKindUniqueName = LocalSelectedItem;
        myParent.UpdateObjectAttributeValue();
      }

      // The parent is refreshed even when there is no Email, so the displayed state is redrawn
      // either way.
      myParent.Refresh();
    }

    private void TextBlock_EditConfiguration_Hyperlink_Click(Object sender, RoutedEventArgs e)
    {
      if (myEmail == null)
        return;

      // The editor works on the Email's own configuration object, and the value is written back
      // after the modal dialog closes, whatever the dialog's outcome.
      ConnectionConfiguration LocalConnectionConfiguration = myEmail.ConnectionConfiguration;

      if (LocalConnectionConfiguration != null)
        new Window_ConnectionConfigurationEditor(myParent.MainController.MainWindow, LocalConnectionConfiguration).ShowDialog();

      myParent.UpdateObjectAttributeValue();
    }

    private void TextBlock_SelectConfiguration_Hyperlink_Click(Object sender, RoutedEventArgs e)
    {
      String LocalSelectedItem= ((ComboBoxItem)ComboBox_Connection.SelectedItem).Tag.ToString();

      // The dialog is opened for the selected connection kind and preselects the project
      // configuration whose Name matches the Email's current configuration.
      pelviTec.controls.connections.Window_SelectConnection LocalWindow_SelectConnection = new pelviTec.controls.connections.Window_SelectConnection(myParent.MainController, LocalSelectedItem, myParent.MainController.SelectedProject.ConnectionConfigurations.Where(e => e.Name == myEmail.ConnectionConfiguration.Name).FirstOrDefault());

      var ShowDialogResult = LocalWindow_SelectConnection.ShowDialog();
      // When the dialog is left with Escape, nothing changes and no refresh happens.
      if (LocalWindow_SelectConnection.IsEchaped)
        return;
      if (LocalWindow_SelectConnection.SelectedConnectionConfiguration == null || myEmail == null)
        return;
      // The Email stores the result of Clone() on the selected configuration, not the project's
      // entry itself.
      myEmail.ConnectionConfiguration = LocalWindow_SelectConnection.SelectedConnectionConfiguration.Clone();
      myParent.UpdateObjectAttributeValue();

      myParent.Refresh();
    }

    private void Image_EditConfiguration_MouseDown(Object sender, MouseButtonEventArgs e)
    {
      // Looks up the project configuration by the Email's configuration Name; a missing Email or
      // configuration yields no match.
      ConnectionConfiguration CurrentItem = myParent.MainController.SelectedProject.ConnectionConfigurations.Where(i => myEmail?.ConnectionConfiguration != null && i.Name == myEmail.ConnectionConfiguration.Name).FirstOrDefault();

      if (CurrentItem != null)
      {
        // When a match exists, the panel for that configuration is opened with it as the argument.
        myParent.MainController.ShowPanel("Project_Configuration_Connection_View", true, true, true, true, CurrentItem);
        return;
      }

      // Without a match, the connections list panel opens only when the parent's schema combo box
      // is at index 0.
      if (myParent.ComboBox_Schema.SelectedIndex== 0)
        myParent.MainController.ShowPanel("Project_Configuration_Connections", true, true, true, true);
    }

    private void ComboBox_Kind_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      if (myEmail != null)
      {
        InformationCarrier.InformationCarrierObjectKind LocalInformationCarrierObjectKind;
        // A Tag that does not parse as a kind, case ignored, falls back to Single.
        Boolean LocalParsed= Enum.TryParse<InformationCarrier.InformationCarrierObjectKind>(((ComboBoxItem)ComboBox_Kind.SelectedItem).Tag.ToString(), true, out LocalInformationCarrierObjectKind);
        if (!LocalParsed)
          LocalInformationCarrierObjectKind= InformationCarrier.InformationCarrierObjectKind.Single;

        myEmail.ObjectKind =LocalInformationCarrierObjectKind;
        // The change is written back only when an Email exists, but the parent refresh below
        // always runs.
        myParent.UpdateObjectAttributeValue();
      }

      myParent.Refresh();
    }

    private void CheckBox_Path_IsReferenced_Checked(Object sender, RoutedEventArgs e)
    {
      if (myParent.ObjectAttribute != null)
      {
        // Checking starts a fresh, empty reference and switches the e-mail, if there is one, to
        // the _Reference kind so the path grids are hidden.
        myParent.ObjectAttribute.ValueReference = new InformationReference();
        // The loop body runs at most once; the break statements work as an early exit when there
        // is no Email.
        while(true)
        {
          if (myEmail == null)
            break;
          myEmail.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Referenced;
          myParent.UpdateObjectAttributeValue();
          break;
        }
      }

      myParent.Refresh();
    }

    private void CheckBox_Path_IsReferenced_Unchecked(Object sender, RoutedEventArgs e)
    {
      if (myParent.ObjectAttribute != null)
      {
        // Unchecking drops the reference and switches a held e-mail to the single kind, written
        // back as the checked handler does.
        myParent.ObjectAttribute.ValueReference = null;
        if (myEmail != null)
          myEmail.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Single;
        myParent.UpdateObjectAttributeValue();
      }

      myParent.Refresh();
    }

    private void ComboBox_Reference_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      InformationReferenceSourceKind LocalSourceKind = InformationReferenceSourceKind.None;
      // A Tag that does not parse as a source kind, ignoring case, gives None.
      Boolean LocalParsed= Enum.TryParse<InformationReferenceSourceKind>(((ComboBoxItem)ComboBox_Reference.SelectedItem).Tag.ToString(), true, out LocalSourceKind);
      if (!LocalParsed)
        LocalSourceKind = InformationReferenceSourceKind.None;

      if (myParent.ObjectAttribute != null)
      {
        // Any change of source kind replaces the whole reference, so earlier reference settings
        // are discarded. A TextFile reference starts with DataFieldIndex 1. This handler only
        // refreshes the parent and does not call UpdateObjectAttributeValue.
        myParent.ObjectAttribute.ValueReference = new InformationReference(LocalSourceKind);
        if (LocalSourceKind == InformationReferenceSourceKind.TextFile)
          myParent.ObjectAttribute.ValueReference.DataFieldIndex= 1;
      }

      myParent.Refresh();
    }

    private void Button_EditReference_Click(Object sender, RoutedEventArgs e)
    {
      if (myParent.ObjectAttribute?.ValueReference == null)
        return;

      // Each source kind opens its own modal editor, owned by the window that contains this
      // control. Other kinds, such as None, open nothing, but the value is still written back.
      switch (myParent.ObjectAttribute.ValueReference.SourceKind)
      {
        case InformationReferenceSourceKind.XmlFile:
          new Window_ReferenceEditor_XmlFile(Window.GetWindow(this), myParent.ObjectAttribute.ValueReference).ShowDialog();
          break;
        case InformationReferenceSourceKind.TextFile:
          new Window_ReferenceEditor_TextFile(Window.GetWindow(this), myParent.ObjectAttribute.ValueReference).ShowDialog();
          break;
        case InformationReferenceSourceKind.TextString:
          new Window_ReferenceEditor_TextString(Window.GetWindow(this), myParent.ObjectAttribute.ValueReference).ShowDialog();
          break;
      }

      myParent.UpdateObjectAttributeValue();
    }

    private void TextBox_EmailId_TextChanged(Object sender, TextChangedEventArgs e)
    {
      if (myEmail!= null)
      {
        // Typing forces the Single kind and stores the text as the id. Only visibility is
        // refreshed, because a full Refresh would clear and rewrite this text box while the user
        // types.
        myEmail.ObjectKind= InformationCarrier.InformationCarrierObjectKind.Single;
        myEmail.EmailUniqueId= TextBox_EmailId.Text;
        myParent.UpdateObjectAttributeValue();
      }
      RefreshVisibilityAndEnablement();
    }

    private void Image_MultipleOpenFile_MouseDown(Object sender, RoutedEventArgs e)
    {
      if (myEmail== null)
        return;

      Microsoft.Win32.OpenFileDialog LocalOpenFileDialog= new Microsoft.Win32.OpenFileDialog();
      LocalOpenFileDialog.Title="Open file";
      LocalOpenFileDialog.Filter= "All files|*.*|Tab delimited text (*.txt)|*.txt|CSV files (*.csv)|*.csv|Excel 2003 files (*.xls)|*.xls|Excel 2007 files|*.xlsx";
      LocalOpenFileDialog.FilterIndex= 0;
      // Path.GetFullPath resolves a relative DefaultFolderPath against the process's current
      // directory.
      LocalOpenFileDialog.InitialDirectory= Path.GetFullPath(myParent.DefaultFolderPath);

      // Display OpenFileDialog by calling ShowDialog method 
      Nullable<Boolean> LocalDialogResult = LocalOpenFileDialog.ShowDialog();

      // ShowDialog returns false or null when the dialog is cancelled, and either result stops
      // here.
      if (LocalDialogResult != true)
        return;

      String LocalFilename = LocalOpenFileDialog.FileName;

      // The chosen full file path is appended to EmailUniqueIds and the kind is set to Single,
      // which is the only kind for which Refresh lists these ids.
      myEmail.ObjectKind = InformationCarrier.InformationCarrierObjectKind.Single;
      myEmail.EmailUniqueIds.Add(LocalFilename);
      myParent.UpdateObjectAttributeValue();

      myParent.Refresh();
    }

    private void Image_MultipleRemoveFile_MouseDown(Object sender, RoutedEventArgs e)
    {
      ListBoxItem Selecteditem= (ListBoxItem)ListBox_MultipleFiles.SelectedItem;
      if (Selecteditem== null)
        return;
      if (myEmail== null)
        return;
      if (Selecteditem.Tag== null)
        return;

      // The entry is removed by the Tag that Refresh set to the id. Nothing happens when there is
      // no selection, no Email or no Tag.
      String EmailId = Selecteditem.Tag.ToString();
      myEmail.EmailUniqueIds.Remove(EmailId);
      myParent.UpdateObjectAttributeValue();
      myParent.Refresh();
    }

    private void ListBox_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      // A selection change only affects which remove icon is enabled, so a visibility refresh is
      // enough here.
      RefreshVisibilityAndEnablement();
    }
  }
}

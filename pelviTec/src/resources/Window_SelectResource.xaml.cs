/*
 * A modal dialog for choosing one file from the selected project's resources folder. The
 * constructor stores the starting file name, sets the owner window, configures and fills the list,
 * then hooks double-click. Select (button or double-click) stores only the file name without its
 * folder, sets IsEchaped to false and closes. Cancel sets IsEchaped to true. Callers read both
 * properties after the window closes. Initialize and Refresh both read MainController.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using pelviTec.main;

namespace pelviTec.controls.resources
	{
	/// <summary>
	/// Interaction logic for Window_SelectResource.xaml
	/// </summary>
	public partial class Window_SelectResource : Window
		{
		#region Public Properties

		public pelviTec.main.MainController MainController
			{
			get { return _MainController; }
			set { _MainController = value; }
			}
			private pelviTec.main.MainController _MainController;

		/// <summary>
		/// Set to true by Cancel and to false by a successful selection. Escape closes the window
		/// without changing it.
		/// </summary>
		public bool IsEchaped { get; set; }
		/// <summary>
		/// Keeps the constructor's value until a selection replaces it with the bare file name.
		/// </summary>
		public string SelectedFileName { get; set; }
		#endregion
		
		#region Constructors
		public Window_SelectResource(MainController aMainController, string aFileName)
			{
			InitializeComponent();
			SelectedFileName = aFileName;
			this.MainController = aMainController;
			if (aMainController != null) Owner = aMainController.MainWindow;
			Initialize();
			// A double-click runs the same path as the Select button, so the same empty-selection
			// check applies.
			FileSmartListView_Resources.OnDoubleClicked += FileSmartListView_OnDoubleClicked;
			}
		#endregion

		#region Methods
		public void Initialize()
			{
			FileSmartListView_Resources.AvailableActions = new System.Collections.Generic.List<SmartListView.SmartListViewOption>
				{
				SmartListView.SmartListViewOption.AllowAdd,
				SmartListView.SmartListViewOption.AllowEdit,
				SmartListView.SmartListViewOption.AllowDelete,
				SmartListView.SmartListViewOption.AllowDuplicate,
				SmartListView.SmartListViewOption.HideLabels
				};
				
			FileSmartListView_Resources.CurrentUICulture = MainController.UserPreferenceStatement.CurrentUICultureName;
			FileSmartListView_Resources.ImageSourceSet = MainController.SmartListView_ImageSourceSet;
				
			FileSmartListView_Resources.SelectionMode = SmartListView.SmartListViewSelectionMode.Single;
			// The options, culture and image set are assigned before the list's own Initialize.
			// Only after that does Refresh fill the list.
			FileSmartListView_Resources.Initialize();
			Refresh();
			}
		
		public void Refresh()
			{
			if (MainController.SelectedProject != null)
				{
				string lvResourceFolder = MainController.ProjectManager.GetProjectResourcesFolder();
				// A missing folder is created first, so the file listing below returns an empty
				// list instead of throwing.
				if (!Directory.Exists(lvResourceFolder))
					{
					Directory.CreateDirectory(lvResourceFolder);
					}
					
				FileSmartListView_Resources.CurrentFileList = Directory.GetFiles(lvResourceFolder, "*.*").ToList();
				}
			else
				{
				// With no selected project the list is cleared, not left with an earlier project's
				// files.
				FileSmartListView_Resources.CurrentFileList = new List<string>();
				}
			}

		private void ControlKeyDown(object sender, KeyEventArgs e)
			{
			if (e.Key != Key.Escape) return;
			this.Close();  
			}
			
		public void FileSmartListView_Resources_OnRefreshing(List<string> aObjectList)
			{
			Refresh();
			}
			
		private void FileSmartListView_OnDoubleClicked(string aFileName)
			{
			Button_Select_OnClick(null, null);
			}
		#endregion
		
		#region Event handlers

		private void Button_Select_OnClick(object sender, RoutedEventArgs e)
			{
			// When nothing is selected, the click does nothing and the window stays open.
			if (!string.IsNullOrEmpty(FileSmartListView_Resources.SelectedFile))
				{
				SelectedFileName = System.IO.Path.GetFileName(FileSmartListView_Resources.SelectedFile);
				IsEchaped = false;
				Close();    
				}
			}

		private void Button_Cancel_OnClick(object sender, RoutedEventArgs e)
			{
			IsEchaped = true;
			Close();      
			}
		#endregion
		}
	}

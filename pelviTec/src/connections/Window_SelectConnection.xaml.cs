/*
 * Lists the selected project's connection configurations of one kind and lets the user pick one.
 * The constructor stores controller, preset configuration and kind name, sets the owner window and
 * runs Initialize, which sets up columns and then calls Refresh. Only after that does it subscribe
 * to the list's select and double-click events. IsEchaped is false and
 * SelectedConnectionConfiguration holds the picked item only if the user confirmed a selection.
 * Otherwise the flag is true and the property keeps the configuration passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;


using pbl_bizLibFormsGrids_blb.classes.grids;

using raldelio.data.objects;
using raldelio.data.connections;

using pbl_bizLibBpm_blb.classes;


using pelviTec.main;

namespace pelviTec.controls.connections
{
    public partial class Window_SelectConnection : System.Windows.Window
    {

        public MainController MainController { get => mMainController; set => mMainController = value; }
        public bool IsEchaped { get => mIsEchaped; set => mIsEchaped = value; }
        public raldelio.data.connections.ConnectionConfiguration SelectedConnectionConfiguration { get => mSelectedConnectionConfiguration; set => mSelectedConnectionConfiguration = value; }

        private string mConnectionKindUniqueName = "Any";

        private MainController mMainController;
        private bool mIsEchaped;
        private raldelio.data.connections.ConnectionConfiguration mSelectedConnectionConfiguration;

        public Window_SelectConnection(MainController aMainController, string aConnectionKindUniqueName, raldelio.data.connections.ConnectionConfiguration aConnectionConfiguration)
        {
            InitializeComponent();
            this.MainController = aMainController;
            SelectedConnectionConfiguration = aConnectionConfiguration;
            mConnectionKindUniqueName = aConnectionKindUniqueName;
            // Without a controller the window has no owner.
            if (aMainController != null) this.Owner = aMainController.MainWindow;
            IsEchaped = true;
            

            Initialize();
            SmartListView_ConnectionConfigurations.OnSelected += SmartListView_ConnectionConfigurations_OnSelected;
            SmartListView_ConnectionConfigurations.OnDoubleClicked += SmartListView_ConnectionConfigurations_OnDoubleClicked;
        }
        public void Initialize()
        {
            // Columns and options are set only when a project exists; Refresh still runs and shows
            // an empty list otherwise.
            if (MainController.SelectedProject != null)
            {
                SmartListView_ConnectionConfigurations.AvailableActions = new List<SmartListView.SmartListViewOption>()
                {
                  SmartListView.SmartListViewOption.HideLabels
                };
                SmartListView_ConnectionConfigurations.ImageSourceSet = MainController.SmartListView_ImageSourceSet;
                // The Title column is not bound to a plain property: its text comes from a
                // converter class given the current UI culture name as parameter.
                SmartListView_ConnectionConfigurations.DataColumns = new List<CustomDataColumn>() {
                   new CustomDataColumn() { Text = "Name", BoundDataField = "Name", Width = "200", SortingOrder = raldelio.data.DataSortingOrder.Ascending },
                   new CustomDataColumn() { Text = "Title", BoundDataField = "., ExtractorClass=pelviTec.converters.ICustomConverter_BaseObjectLabel, ExtractorParameter=" + MainController.UserPreferenceStatement.CurrentUICultureName, Width = "300" }
                };
            }
            Refresh();
        }
        public void Refresh()
        {
            if (MainController.SelectedProject != null)
            {
                // Kinds are compared case-insensitively through ToLower, e.g. "Abc" matches "ABC";
                // configurations with no kind name are left out.
                SmartListView_ConnectionConfigurations.CurrentObjectList = MainController.SelectedProject.ConnectionConfigurations.Where(e => e.ConnectionKindUniqueName != null && e.ConnectionKindUniqueName.ToLower() == mConnectionKindUniqueName.ToLower()).Cast<object>().ToList();
            }
            else
            {
                SmartListView_ConnectionConfigurations.CurrentObjectList = new List<object>();
            }
            // The list has just been replaced, so the select button state is recomputed.
            Refresh_Buttons();
        }
        private void Refresh_Buttons()
        {
            // Select is enabled only while the list has a selected object.
            button_Select.IsEnabled = (SmartListView_ConnectionConfigurations.SelectedObject != null);
        }


        private void Window_SelectConnection_KeyDown(object sender, KeyEventArgs e) { if (e.Key == Key.Escape) { this.Close(); return; } }
        private void SmartListView_ConnectionConfigurations_OnSelected(object aDataItem) { Refresh_Buttons(); }
        /// <summary>
        /// A double-click confirms like the select button; that handler ignores its arguments, so
        /// null is passed.
        /// </summary>
        private void SmartListView_ConnectionConfigurations_OnDoubleClicked(object aDataItem) { button_Select_Click(null, null); }
        /// <summary>
        /// Checks the selection again since a double-click reaches here without the button's
        /// enabled check; only this path sets IsEchaped to false and replaces the selected
        /// configuration.
        /// </summary>
        private void button_Select_Click(object sender, RoutedEventArgs e) { if (SmartListView_ConnectionConfigurations.SelectedObject == null) { return; } IsEchaped = false; SelectedConnectionConfiguration = (raldelio.data.connections.ConnectionConfiguration)SmartListView_ConnectionConfigurations.SelectedObject; this.Close(); }
        /// <summary>
        /// Cancel leaves the preset configuration as it was.
        /// </summary>
        private void button_Cancel_Click(object sender, RoutedEventArgs e) { IsEchaped = true; this.Close(); }
    }
}

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows;

using cor_runtime_wdl.application.options;
using pelviTec.main;
using raldelio.system.tracking;
using selneRia.classes.products;

namespace Microsoft.Shell
{
    /// <summary>
    /// The desktop application's start: a main window, the product information and the
    /// application options read from the settings (App.config: the product's names and links, and
    /// the options file; no key), a MainController on them, Initialize, then the message loop.
    /// The licence check of the controller stays in force.
    /// </summary>
    public class App : Application, ISingleInstanceApp
    {
        [STAThread]
        public static void Main()
        {
            App lApp = new App();
            Window lMainWindow = new Window() { Title = Setting("ProductName") };
            lApp.MainWindow = lMainWindow;

            ProductInformation lProductInformation = new ProductInformation()
            {
                Id = Setting("ProductId"),
                Name = Setting("ProductName"),
                Version = Setting("ProductVersion"),
                MajorUpdateLevel = Int32.Parse(Setting("MajorUpdateLevel")),
                Company = Setting("Company"),
                CompanyUrl = Setting("CompanyUrl"),
                GiveFeedBackUrl = Setting("GiveFeedBackUrl"),
                TechnicalSupportUrl = Setting("TechnicalSupportUrl"),
                VersioningInformationFileUri = Setting("VersioningInformationFileUri"),
                ExtensionVersioningInformationFileUri = Setting("ExtensionVersioningInformationFileUri")
            };

            ApplicationOptionStatement lOptionStatement = ApplicationOptionStatement.Load(
                AppDomain.CurrentDomain.BaseDirectory + Setting("ApplicationOptionFile"), false, new TaskLog()) ?? new ApplicationOptionStatement();

            MainController lMainController = new MainController(lMainWindow, lProductInformation, lOptionStatement);
            // Shown first: a licence refusal hides it and gives it as owner to the registration view.
            lMainWindow.Show();
            lMainController.Initialize();

            lApp.Run(lMainWindow);
        }

        static string Setting(string aName)
        {
            return ConfigurationManager.AppSettings[aName] ?? "";
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            if (MainWindow != null)
                MainWindow.Activate();
            return true;
        }
    }
}

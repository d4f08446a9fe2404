using System;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using raldelio.application.arguments;
using raldelio.system.tracking;
using cor_runtime_wdl.application.system;

namespace BpmEngine
{
    /// <summary>
    /// Starts the BPM engine: "BpmEngine.exe [-f FOLDER] [-i INSTANCE] [-k PRIVATEKEY]". FOLDER
    /// (the program's folder by default) holds application_datamodules.xml, whose "ECM_MAIN_RP"
    /// module names the repository the engine works in; INSTANCE (the program's name by default)
    /// names the engine, its settings and acknowledgement files and the orders it takes besides
    /// the unbound ones. The engine runs until Ctrl+C (SIGINT) or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] someArguments)
        {
            ApplicationArgumentHandler lArguments = new ApplicationArgumentHandler();
            lArguments.AddDictionaryEntry("folder", true, "-f", "--folder");
            lArguments.AddDictionaryEntry("instance", true, "-i", "--instance");
            lArguments.AddDictionaryEntry("key", true, "-k", "--key");
            lArguments.BuildValueEntries(someArguments);

            string lFolderPath = lArguments.GetValue("folder");
            string lInstanceName = lArguments.GetValue("instance");
            sydeVan.classes.engine.BpmEngine lEngine = new sydeVan.classes.engine.BpmEngine(
                String.IsNullOrEmpty(lFolderPath) ? AppDomain.CurrentDomain.BaseDirectory : lFolderPath,
                RuntimeMode.Runtime,
                lArguments.GetValue("key"),
                aApplicationFileName: String.IsNullOrEmpty(lInstanceName) ? null : lInstanceName);

            if (!lEngine.Start())
            {
                foreach (TaskResult lResult in lEngine.TaskLog.TaskResults)
                {
                    Console.Error.WriteLine(lResult.Kind + ": " + lResult.Title.GetLabel() + " " + lResult.Description.GetLabel());
                }
                return 1;
            }

            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
            lEngine.Stop();
            return 0;
        }
    }
}

/*
 * Queues business actions as order files in a runtime folder and hands them back one at a time.
 * SubmitExecutionOrder builds an order from an action profile, resolves its title and description,
 * and saves it under a name that encodes priority, creation time, profile id and engine instance.
 * SubmitExecutionOrders does this for each triggered action of a project. GetFirstExecutionOrder
 * ranks the files by the priority and timestamp in their names, loads the first one, and deletes
 * it so the next call moves on to the following file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using cor_runtime_wdl.application.actions;
using raldelio.data.objects;
using raldelio.data.@global;
using raldelio.data.strings;
using raldelio.system.tracking;
using raldelio.data.references;

using pbl_bizLibBpm_blb.classes.actions;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using sydeVan.projects.bpm;

namespace sydeVan.classes.engine 
{
    public class ActionOrderHandler
    {
        /// <summary>
        /// Folder the .ord files are written to and read from; file names are appended to it
        /// directly with no separator added.
        /// </summary>
        private String                          vRuntimeFolderPath          = "";
        /// <summary>
        /// Root folder stripped from a project's file path to form the relative path stored in each
        /// order.
        /// </summary>
        private String                          vBpmProjectRootFolderPath   = "";
        /// <summary>
        /// May be null; GetFirstExecutionOrder matches it against the last part of order file
        /// names.
        /// </summary>
        private String                          vEngineId                   = "";

        public  ActionOrderHandler(String aRuntimeFolderPath, String aProjectRootFolderPath, String aEngineId = null)
        {
            this.vRuntimeFolderPath         = aRuntimeFolderPath.GetEndedString("\\");
            this.vBpmProjectRootFolderPath  = aProjectRootFolderPath; 
            this.vEngineId                  = aEngineId;
        }

        /// <summary>
        /// Returns the log from saving the order, or an empty log when neither an explicit profile
        /// nor the action's profile is available. An explicit aBpmActionProfile takes precedence
        /// over aBpmAction.ActionProfile, so the action may be null when a profile is given.
        /// </summary>
        public TaskLog  SubmitExecutionOrder(
            BpmProject                        aBpmProject, 
            BpmAction                       aBpmAction, 
            BpmActionProfile                  aBpmActionProfile,
            String                          aOwner              = null,
            String                          aEngineInstanceName = null,
            String                          aVariantKey         = "en")
        {
            TaskLog aTaskLog                             = new TaskLog();

            if ((aBpmActionProfile == null) && ((aBpmAction == null) || (aBpmAction.ActionProfile == null)))
                return aTaskLog;

            BpmActionProfile aActionProfile                        = aBpmActionProfile == null ? aBpmAction.ActionProfile : aBpmActionProfile;
            BpmActionExecutionOrder aOrder                          = new BpmActionExecutionOrder()
            {
                                                                            CreationDate                = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                                                                            Priority                    = aActionProfile != null ? aActionProfile.Priority : ActionPriority.Normal,
                                                                            Owner                       = aOwner,
                                                                            UserActionProfile           = aActionProfile,
                                                                            EngineInstanceName          = aEngineInstanceName
            };

            if (aActionProfile != null)
            {
                // Title fallback: the profile's own title under the "*" key, then under
                // aVariantKey, then the business task's or workflow's title (chosen by Kind) under
                // "*", then under aVariantKey. Whatever is found is stored under "*" only.
                String aLabel  = aActionProfile.Title.GetLabel("*");
                if (String.IsNullOrEmpty(aLabel))
                    aLabel  = aActionProfile.Title.GetLabel(aVariantKey);
                if (String.IsNullOrEmpty(aLabel))
                    if (aActionProfile.Kind == BpmActionProfile.ProfileKind.BusinessTask)
                        aLabel = aActionProfile.BusinessTask.Title.GetLabel("*");
                    else
                        aLabel = aActionProfile.Workflow.Title.GetLabel("*");
                if (String.IsNullOrEmpty(aLabel))
                    if (aActionProfile.Kind == BpmActionProfile.ProfileKind.BusinessTask)
                        aLabel = aActionProfile.BusinessTask.Title.GetLabel(aVariantKey);
                    else
                        aLabel = aActionProfile.Workflow.Title.GetLabel(aVariantKey);
                aOrder.Title = new GlobalObjectAttribute
                {
                    Values = new List<GlobalObjectAttributeValue> { new GlobalObjectAttributeValue("*", aLabel) }
                };

                // Description follows the same four-step fallback as the title and can still end
                // empty if none of the sources has a label.
                aLabel  = aActionProfile.Description.GetLabel("*");
                if (String.IsNullOrEmpty(aLabel))
                    aLabel  = aActionProfile.Description.GetLabel(aVariantKey);
                if (String.IsNullOrEmpty(aLabel))
                    if (aActionProfile.Kind == BpmActionProfile.ProfileKind.BusinessTask)
                        aLabel = aActionProfile.BusinessTask.Description.GetLabel("*");
                    else
                        aLabel = aActionProfile.Workflow.Description.GetLabel("*");
                if (String.IsNullOrEmpty(aLabel))
                    if (aActionProfile.Kind == BpmActionProfile.ProfileKind.BusinessTask)
                        aLabel = aActionProfile.BusinessTask.Description.GetLabel(aVariantKey);
                    else
                        aLabel = aActionProfile.Workflow.Description.GetLabel(aVariantKey);
                aOrder.Description = new GlobalObjectAttribute
                {
                    Values = new List<GlobalObjectAttributeValue> { new GlobalObjectAttributeValue("*", aLabel) }
                };
            }

            if (aBpmProject != null)
            {
                // Build Reference
                String         aProjectsFolderPath                 = this.vBpmProjectRootFolderPath;
                // The stored path is lowercased with every occurrence of the root folder removed,
                // so it is relative to that root; BpmActionExecutor prepends its project root to
                // load the project again. Without a project, no reference is set.
                aOrder.ProjectReference                            = new InformationReference
                {
                    SourceKind                  = InformationReferenceSourceKind.XmlFile,
                    FilePath                    = aBpmProject.FilePath.ToLower().Replace(aProjectsFolderPath.ToLower(), "")
                };
            }
            // Calcul ExecutionOrder Path
            String aResourcePath               = 
                                                vRuntimeFolderPath +
                                                (aOrder.Priority.ToString() + '_' +
                                                aOrder.CreationDate.Replace(" ", "-").Replace(":", "-") + "_" + aActionProfile.Id + "_" + aOrder.EngineInstanceName + ".ord").ToLower(); 

            aTaskLog = aOrder.Save(aResourcePath); 

            return aTaskLog; 
        }

        /// <summary>
        /// Submits an order for each project action that is non-null, has a trigger whose
        /// IsTriggered() returns true at this moment, and has a profile. All results are merged
        /// into one log, which stays empty for a null project.
        /// </summary>
        public TaskLog  SubmitExecutionOrders(
            BpmProject                        aBpmProject, 
            String                          aOwner              = null,
            String                          aEngineInstanceName = null)
        {
            TaskLog aTaskLog             = new TaskLog();
            
            if(aBpmProject != null)
            {
                foreach (BpmAction aBpmAction in aBpmProject.Actions)
                    if(aBpmAction != null)
                        if(aBpmAction.ActionTrigger != null)
                            if(aBpmAction.ActionTrigger.IsTriggered())
                                if(aBpmAction.ActionProfile != null)
                                    aTaskLog.AddTaskResults(this.SubmitExecutionOrder(aBpmProject, aBpmAction, aBpmAction.ActionProfile, aOwner, aEngineInstanceName)); 
            }
            return aTaskLog; 
        }

        /// <summary>
        /// aExecutionOrder stays null when the folder is missing, holds no matching file, or the
        /// file fails to load; the returned log carries any load errors.
        /// </summary>
        public TaskLog GetFirstExecutionOrder(out BpmActionExecutionOrder aExecutionOrder)
        {
            TaskLog aTaskLog;

            aTaskLog                   = new TaskLog();
            aExecutionOrder            = null;

            if (Directory.Exists(vRuntimeFolderPath))
            {
                // Retrieve First Action Order File Path: High, then Normal, then Low (the name's
                // priority), each by submission time
                String aFirstExecutionOrderPath   = Directory.GetFiles(vRuntimeFolderPath, "*.ord").ToList().OrderByDescending(aFilePath => Enum.GetNames(typeof(ActionPriority)).ToList().FindIndex(aName => Path.GetFileName(aFilePath).ToLower().StartsWith(aName.ToLower() + "_"))).ThenBy(aFilePath => aFilePath).Where(aFilePath => aFilePath.ToLower().EndsWith("_.ord")|aFilePath.ToLower().EndsWith("_"+ (this.vEngineId ?? "").ToLower() +".ord")).FirstOrDefault();
                if (aFirstExecutionOrderPath != null)
                {
                    // Load the Action Order
                    aExecutionOrder            = BpmActionExecutionOrder.Load(aFirstExecutionOrderPath, false, aTaskLog);
                    // The file is deleted even when it could not be read (the load error is in
                    // the log), so an unreadable order does not block the orders after it.
                    // Delete the ActionOrder File
                    RepositoryConnectionManager_FileLocal.DeleteFile(aFirstExecutionOrderPath);
                }
            }

            return aTaskLog;
        }
    }
}

/*
 * Holds one workflow definition: its variables, states and a root sequence branch of activities,
 * plus run-time markers such as the current state and branch task log ids. Instances are read from
 * and written to XML files with XmlSerializer, and Load optionally validates the file against
 * embedded schemas first, reporting problems into a TaskLog. After loading, ReferenceElements must
 * run so that every state, variable, branch and activity points back to this workflow. The rest of
 * the members search the element tree by name or kind, build input and configuration descriptions
 * from activity inputs and outputs, and apply values or settings coming back from callers.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Xml.Linq;


using raldelio.system.tracking;

using raldelio.data.objects;
using raldelio.data.serialization;
using raldelio.data.@global;
using raldelio.data.configuration;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
/// <summary>
/// Marks the class as the XML root element named "workflow", which may not be written as a nil
/// element; the type name and namespace set here appear in every saved file.
/// </summary>
[Serializable()]
[XmlRoot(ElementName = "workflow", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
[XmlType("Workflow", Namespace="http://www.w3.org/2001/dkm.xsd")]
public class Workflow : WorkflowElement
{
    /// <summary>
    /// Backing lists for the serialized collections; the constructor creates both, so they are
    /// non-null from the start.
    /// </summary>
    private List<WorkflowVariable> myVariables;
        
    private List<WorkflowState> myStates;
        
    /// <summary>
    /// Root of the activity tree; activity lookups, input handling and configuration all start from
    /// this branch and walk its sub-branches through GetActivities.
    /// </summary>
    private WorkflowSequenceBranch mySequenceBranch;
    
    /// <summary>
    /// Run-time values saved with the definition, so a saved file can carry where execution stands
    /// as well as the design.
    /// </summary>
    private List<string> myCurrentBranchTaskLogIds;

    private string myCurrentState;

    // VariÃ¡vel privada para facilitar a manipulaÃ§Ã£o do atributo.
    private List<string> myBusinessLibraryIds;
    /// <summary>
    /// Unlike the other lists, this one is not created on demand and stays null until it is
    /// assigned or read from the file.
    /// </summary>
    [XmlArrayItem("BusinessLibraryId")]
    [XmlArray("BusinessLibraryIds")]
    public List<string> BusinessLibraryIds
    {
        get{return myBusinessLibraryIds;}
        set{myBusinessLibraryIds = value;}
    }

    // VariÃ¡vel privada para armazenar o caminho do arquivo do workflow carregado
    private string myFilePath = "";

    /// <summary>
    /// Exposes only a getter; XmlSerializer fills such a list by reading the property and adding
    /// items to the returned instance, so no setter is needed for loading.
    /// </summary>
    [XmlArrayItem("variable")]
    [XmlArray("variables")]
    public List<WorkflowVariable> Variables
    {
        get
        {
            // Se a variÃ¡vel ainda nÃ£o foi instanciada
            if (myVariables == null)
            {
                // Instancia a variÃ¡vel
                myVariables = new List<WorkflowVariable>();
            }
            // Retorna a variÃ¡vel
            return myVariables;
        }
    }
            
    /// <summary>
    /// Same get-only pattern as Variables: deserialized states are appended to the list returned
    /// here.
    /// </summary>
    [XmlArray("states")]
    [XmlArrayItem("state")]
    public List<WorkflowState> States
    {
        get
        {
            // Se a variÃ¡vel ainda nÃ£o foi instanciada
            if (myStates == null)
            {
                // Instancia a variÃ¡vel
                myStates = new List<WorkflowState>();
            }
            // Retorna a variÃ¡vel
            return myStates;
        }
    }
    /// <summary>
    /// Excluded from XML, so it is never saved and is not restored by Load; after Load it stays
    /// empty until set, and the parameterless SaveXml returns false until then.
    /// </summary>
    [XmlIgnore]
    public string FilePath
    {
        get{return myFilePath;}
        set{myFilePath = value;}
    }

    /// <summary>
    /// Serialized as one nested element; a file without it leaves the branch made by the
    /// constructor in place.
    /// </summary>
    [XmlElement("sequenceBranch")]
    public WorkflowSequenceBranch SequenceBranch
    {
        get{return mySequenceBranch;}
        set{mySequenceBranch = value;}
    }
    [XmlElement("currentState")]
    public string CurrentState
    {
        get{return myCurrentState;}
        set{myCurrentState = value;}
    }

    /// <summary>
    /// The setter accepts null, but the next read replaces it with a new empty list, so readers
    /// always get a list.
    /// </summary>
    [XmlArray("currentBranchTaskLogIds")]
    [XmlArrayItem("currentBranchTaskLogId")]
    public List<string> CurrentBranchTaskLogIds
    {
        get
        {
            // Se a variÃ¡vel ainda nÃ£o foi instanciada
            if (myCurrentBranchTaskLogIds == null)
            {
                // Instancia a variÃ¡vel
                myCurrentBranchTaskLogIds = new List<string>();
            }
            // Retorna a variÃ¡vel
            return myCurrentBranchTaskLogIds;
        }
        set{myCurrentBranchTaskLogIds = value;}
    }

    // MÃ©todo construtor da classe
    public Workflow() : base()
    {
        // Gives each new workflow a name built from the current tick count, e.g. "Workflow_"
        // followed by the ticks; XmlSerializer runs this constructor too, so values read from a
        // file overwrite these defaults where the file supplies them.
        Name = "Workflow_" + DateTime.Now.Ticks;
        // The root branch gets its back-reference at once, so a workflow built in code works
        // before ReferenceElements is ever called.
        mySequenceBranch = new WorkflowSequenceBranch() { Workflow = this };
        myStates = new List<WorkflowState>();
        myVariables = new List<WorkflowVariable>();
    }

    // MÃ©todo para converter para uma tarefa dentro do sistema
    public raldelio.system.tasks.Task ToTask()
    {
        // Only Title and Description are carried over into the task; no activities, states or
        // variables go with it.
        return new raldelio.system.tasks.Task(){Title = this.Title, Description = this.Description};
    }

    // MÃ©todo para retornar o prÃ³ximo id do workflow pelo tipo de elemento
    public string GetGeneratedId(WorkflowElementKind aWorkflowElementKind)
    {
        // Combines kind, current ticks and the number of existing elements of that kind, e.g. kind
        // Activity with 3 activities gives "Activity_<ticks>_3". The tick part changes between
        // calls, so the count alone does not have to be unique.
        return aWorkflowElementKind.ToString() + "_" + DateTime.Now.Ticks + "_" + GetElements(aWorkflowElementKind).Count;
    }

    // MÃ©todo para retornar a lista de elementos por tipo
    public List<object> GetElements(WorkflowElementKind aWorkflowElementKind)
    {
        // Collects elements of one kind into an untyped list; callers cast the items back, as
        // GetInputValueObjectDetail and GetConfigurationSettings do.
        List<object> resultList = new List<object>();
        List<WorkflowActivity> tmpList = new List<WorkflowActivity>();
        switch (aWorkflowElementKind)
        {
            case WorkflowElementKind.Activity:
                // GetActivities gathers activities from the root branch and its sub-branches, as
                // the loops further down rely on; each case that needs activities fetches the list
                // afresh.
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    resultList.Add(tmpActivity);
                }
                break;
            case WorkflowElementKind.ActivityInput:
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Inputs)
                    {
                        resultList.Add(tmpObjectAttribute);
                    }
                }
                break;
            case WorkflowElementKind.ActivityOutput:
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Outputs)
                    {
                        resultList.Add(tmpObjectAttribute);
                    }
                }
                break;
            // Inputs reached through every activity, kept only when their value can be set outside
            // design.
            case WorkflowElementKind.WorkflowInput:
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Inputs)
                    {
                        // A workflow input is an activity input whose value can be set outside design.
                        // ApplyInputValueObjectDetail uses the same test, so the form and the
                        // apply step cover the same attributes.
                        if(tmpObjectAttribute.IsValueSpecificableOutOfDesign())
                            resultList.Add(tmpObjectAttribute);
                    }
                }
                break;
            // Mirrors WorkflowInput on the output side, with the same outside-design filter.
            case WorkflowElementKind.WorkflowOutput:
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Outputs)
                    {
                        if(tmpObjectAttribute.IsValueSpecificableOutOfDesign())
                            resultList.Add(tmpObjectAttribute);
                    }
                }
                break;
            case WorkflowElementKind.State:
                foreach(WorkflowState tmpState in this.States)
                {
                    resultList.Add(tmpState);
                }
                break;
            case WorkflowElementKind.Variable:
                foreach(WorkflowVariable tmpVariable in this.Variables)
                {
                    resultList.Add(tmpVariable);
                }
                break;
            // None means everything, in a fixed order: activities, then all inputs, then all
            // outputs, then states, then variables; inputs and outputs here are not filtered. A
            // kind with no case in this switch returns an empty list.
            case WorkflowElementKind.None:
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    resultList.Add(tmpActivity);
                }
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Inputs)
                    {
                        resultList.Add(tmpObjectAttribute);
                    }
                }
                tmpList = this.mySequenceBranch.GetActivities();
                foreach(WorkflowActivity tmpActivity in tmpList)
                {
                    foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Outputs)
                    {
                        resultList.Add(tmpObjectAttribute);
                    }
                }
                foreach(WorkflowState tmpState in this.States)
                {
                    resultList.Add(tmpState);
                }
                foreach(WorkflowVariable tmpVariable in this.Variables)
                {
                    resultList.Add(tmpVariable);
                }
                break;
        }
        return resultList;
    }

    /// <summary>
    /// Name lookups compare upper-cased strings, so "Approve" and "APPROVE" match; entries with a
    /// null name are skipped, the first match wins, and a null or unmatched name returns null.
    /// </summary>
    public WorkflowVariable GetVariableWithName(string aName)
    {
        if(aName == null)
        {
            return null;
        }
        else
        {
            // Reads the field rather than the Variables property; the constructor has already
            // created the list, so it is not null here.
            foreach(WorkflowVariable tmpWorkflowVariable in myVariables)
            {
                if(tmpWorkflowVariable.Name != null)
                {
                    if(tmpWorkflowVariable.Name.ToUpper().Equals(aName.ToUpper()))
                    {
                        return tmpWorkflowVariable;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Same case-insensitive, first-match rules as GetVariableWithName, applied to the state list.
    /// </summary>
    public WorkflowState GetStateWithName(string aName)
    {
        if(aName == null)
        {
            return null;
        }
        else
        {
            foreach(WorkflowState tmpWorkflowState in myStates)
            {
                if(tmpWorkflowState.Name != null)
                {
                    if(tmpWorkflowState.Name.ToUpper().Equals(aName.ToUpper()))
                    {
                        return tmpWorkflowState;
                    }
                }
            }
            return null;
        }
    }

    // MÃ©todo para retornar uma atividade pelo nome
    public WorkflowActivity GetActivityWithName(string aName)
    {
        // Searches every activity GetActivities returns from the root branch by display name; two
        // activities with names differing only in case resolve to the first one found.
        if(aName == null)
        {
            return null;
        }
        else
        {
            foreach(WorkflowActivity tmpWorkflowActivity in this.mySequenceBranch.GetActivities())
            {
                if(tmpWorkflowActivity.Name != null)
                {
                    if(tmpWorkflowActivity.Name.ToUpper().Equals(aName.ToUpper()))
                    {
                        return tmpWorkflowActivity;
                    }
                }
            }
            return null;
        }
    }

    // MÃ©todo para retornar uma atividade pelo nome
    public WorkflowActivity GetActivityWithUniqueName(string aUniqueName)
    {
        // Same search as GetActivityWithName but keyed on UniqueName; activities without one are
        // skipped.
        if(aUniqueName == null)
        {
            return null;
        }
        else
        {
            foreach(WorkflowActivity tmpWorkflowActivity in this.mySequenceBranch.GetActivities())
            {
                if(tmpWorkflowActivity.UniqueName != null)
                {
                    if(tmpWorkflowActivity.UniqueName.ToUpper().Equals(aUniqueName.ToUpper()))
                    {
                        return tmpWorkflowActivity;
                    }
                }
            }
            return null;
        }
    }

    // MÃ©todo para retornar uma lista de atividades por tipo
    public List<WorkflowActivity> GetActivitiesWithKind(WorkflowActivity.WorkflowActivityKind aKind)
    {
        // Returns a new list each call, in the order GetActivities yields them; an unmatched kind
        // gives an empty list, never null.
        List<WorkflowActivity> resultList = new List<WorkflowActivity>();
        foreach(WorkflowActivity tmpWorkflowActivity in this.mySequenceBranch.GetActivities())
        {
            if(tmpWorkflowActivity.ActivityKind == aKind)
            {
                resultList.Add(tmpWorkflowActivity);
            }
        }
        return resultList;
    }

    // MÃ©todo para retornar um subbranch pelo nome
    public WorkflowSequenceBranch GetSequenceBranchWithName(WorkflowSequenceBranch aParentSequenceBranch, string aName)
    {
        // Depth-first search of the branch tree: a null parent starts at the root, the parent
        // itself is tested before its sub-branches, and the first branch found in that order is
        // returned.
        if(aName == null)
        {
            return null;
        }
        else
        {
            if(aParentSequenceBranch == null)
            {
                aParentSequenceBranch = this.mySequenceBranch;
            }
            // The parent's own name is compared case-insensitively, so a name equal to the root's
            // returns the root without visiting children.
            if(aParentSequenceBranch.Name.ToUpper().Equals(aName.ToUpper()))
            {
                return aParentSequenceBranch;
            }
            else
            {
                foreach(WorkflowSequenceBranch tmpWorkflowSequenceBranch in aParentSequenceBranch.SubBranches)
                {
                    // Recurses into each child in turn and stops at the first non-null result, so
                    // later siblings are not searched once a match is found.
                    WorkflowSequenceBranch tmpResultWorkflowSequenceBranch = this.GetSequenceBranchWithName(tmpWorkflowSequenceBranch, aName);
                    if(tmpResultWorkflowSequenceBranch != null)
                        return tmpResultWorkflowSequenceBranch;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Finds the first branch, depth-first from the given parent or the root, whose first activity
    /// has the given name; an activity later in a branch does not count.
    /// </summary>
    public WorkflowSequenceBranch GetSequenceBranchWithStartActivity(WorkflowSequenceBranch aParentSequenceBranch, string aStartActivityName)
    {
        if(aStartActivityName == null)
        {
            return null;
        }
        else
        {
            if(aParentSequenceBranch == null)
            {
                aParentSequenceBranch = this.mySequenceBranch;
            }
            // The count check keeps empty branches from failing on index 0; they are skipped and
            // their sub-branches are still searched.
            if(aParentSequenceBranch.Activities.Count > 0 && aParentSequenceBranch.Activities[0].Name.ToUpper().Equals(aStartActivityName.ToUpper()))
            {
                return aParentSequenceBranch;
            }
            else
            {
                foreach(WorkflowSequenceBranch tmpWorkflowSequenceBranch in aParentSequenceBranch.SubBranches)
                {
                    WorkflowSequenceBranch tmpResultWorkflowSequenceBranch = this.GetSequenceBranchWithStartActivity(tmpWorkflowSequenceBranch, aStartActivityName);
                    if(tmpResultWorkflowSequenceBranch != null)
                        return tmpResultWorkflowSequenceBranch;
                }
            }
            return null;
        }
    }

    // MÃ©todo para adicionar uma variÃ¡vel no workflow
    public void AddVariable(WorkflowVariable aWorkflowVariable)
    {
        // Adding sets the variable's back-reference so it belongs to this workflow; no check stops
        // the same variable or a duplicate name from being added twice.
        myVariables.Add(aWorkflowVariable);
        aWorkflowVariable.Workflow = this;
    }

    // MÃ©todo para remover uma variÃ¡vel do workflow
    public void RemoveVariable(WorkflowVariable aWorkflowVariable)
    {
        // List.Remove drops the first entry equal to the argument and does nothing if it is
        // absent.
        myVariables.Remove(aWorkflowVariable);
    }

    // MÃ©todo para adicionar um estado no workflow
    public void AddState(WorkflowState aWorkflowState)
    {
        // Same as AddVariable: the state is appended and linked back to this workflow.
        myStates.Add(aWorkflowState);
        aWorkflowState.Workflow = this;
    }

    // MÃ©todo para remover um estado do workflow
    public void RemoveState(WorkflowState aWorkflowState)
    {
        // Removes the first matching state; a state not in the list leaves the list unchanged.
        myStates.Remove(aWorkflowState);
    }

    // MÃ©todo para carregar um arquivo de workflow
    public static Workflow Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
    {
        // A fresh default workflow is the return value whenever loading stops early or fails
        // before deserialization finishes.
        Workflow resultWorkflow = new Workflow();
        try
        {
            if(aIsCheckXml == true)
            {
                // Cria o schema
                XDocument tmpXDocument;
                // The file is read with DTD processing prohibited and no resolver, so it is parsed
                // as plain XML without fetching outside content.
                using (XmlReader tmpXmlReader = XmlReader.Create(aFilePath, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    tmpXDocument = XDocument.Load(tmpXmlReader);
                }
                XmlSchemaSet tmpXmlSchemaSet = null;
                // The schemas come as embedded resources from an assembly loaded by name; all nine
                // listed schemas go into one set, since the workflow schema is split across
                // element, branch, state, variable and enum files.
                Assembly tmpCurrentAssembly = Assembly.Load("raldelio");
                List<String> tmpResourceNameList = new List<String>();
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowElement.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.Workflow.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowActivity.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowSequenceBranch.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowState.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowVariable.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowElementKind.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowElementExecutionState.xsd");
                tmpResourceNameList.Add("raldelio.data.xsd.WorkflowElementExecutionStatus.xsd");
                tmpXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(tmpXmlSchemaSet, 
                    tmpCurrentAssembly,
                    tmpResourceNameList);
                // Each validation problem calls this handler, so one file can add many errors to
                // the log; validation does not throw on an invalid file.
                tmpXDocument.Validate(tmpXmlSchemaSet, (s,e) => 
                { 
                    aLoadTaskLog.AddTaskError("File '" + aFilePath + "' not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", e.Message); 
                });
            }
            // Runs whether or not validation was requested: any error, exception or warning
            // already in the log, including ones added before this call, makes Load return the
            // default workflow without reading the file.
            if(aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
            {
                return resultWorkflow;
            }
            // The file is opened a second time for deserialization; the XDocument read for
            // validation is not reused.
            XmlSerializer tmpXmlSerializer = new XmlSerializer(typeof(Workflow));
            using (StreamReader tmpStreamReader = new StreamReader(aFilePath))
            {
                resultWorkflow = (Workflow)tmpXmlSerializer.Deserialize(XmlReader.Create(tmpStreamReader));
            }
            // Deserialization creates children without going through AddState or AddVariable, so
            // their back-references are set here before the workflow is handed out.
            resultWorkflow.ReferenceElements();
        }
        catch(Exception tmpEx)
        {
            // Any failure, from a missing file to a schema or deserialization error, is logged
            // with very high criticality instead of being thrown; callers must check the log,
            // because a workflow object is returned either way.
            aLoadTaskLog.AddTaskException(tmpEx, TaskResult.TaskResultCriticality.VeryHigh, "");
        }
        // Retorna o objeto criado
        return resultWorkflow;
    }

    // MÃ©todo para referenciar o branch principal do workflow
    public void ReferenceElements()
    {
        // Reads the properties, which create empty lists when needed, so a workflow with no states
        // or variables passes through without error.
        foreach(WorkflowState tmpState in this.States)
        {
            tmpState.Workflow = this;
        }
        foreach(WorkflowVariable tmpVariable in this.Variables)
        {
            tmpVariable.Workflow = this;
        }
        // Chama o mÃ©todo recursivo pra referenciar os branchs internos
        this.ReferenceSequenceBranch(this.SequenceBranch);
    }

    // MÃ©todo para referenciar a classe correta dentro de cada workflow
    public void ReferenceSequenceBranch(WorkflowSequenceBranch aWorkflowSequenceBranch)
    {
        // A null branch ends the recursion quietly, which covers a file whose sequenceBranch
        // element is missing and deserialized as null.
        if(aWorkflowSequenceBranch == null)
        {
            return;
        }
        else
        {
            // Sets the link on the branch and its direct activities, then repeats for each
            // sub-branch, so every level of the tree points to this workflow.
            aWorkflowSequenceBranch.Workflow = this;
            foreach(WorkflowActivity tmpWorkflowActivity in aWorkflowSequenceBranch.Activities)
            {
                tmpWorkflowActivity.Workflow = this;
            }
            foreach(WorkflowSequenceBranch tmpChildWorkflowSequenceBranch in aWorkflowSequenceBranch.SubBranches)
            {
                // The child's link is also set again by the recursive call below.
                tmpChildWorkflowSequenceBranch.Workflow = this;
                this.ReferenceSequenceBranch(tmpChildWorkflowSequenceBranch);
            }
        }
    }

    // MÃ©todo para salvar um workflow no sistema de arquivo
    public bool SaveXml()
    {
        // Testa se o caminho existe
        if(myFilePath != null && myFilePath != "")
        {
            // Retorna o resultado do salvamento
            return SaveXml(myFilePath);
        }
        else
        {
            // Retorna false
            return false;
        }
    }

    // MÃ©todo para salvar um workflow no sistema de arquivo
    public bool SaveXml(string aFilePath)
    {
        // Declared outside the try so the finally block can close the writer whether serialization
        // succeeds or fails.
        StreamWriter tmpStreamWriter = null;
        try
        {
            // An empty path returns false; a null path fails inside the try on the next check and
            // also yields false through the catch.
            if(aFilePath != "")
            {
                // Testa se o caminho tem arquivo no final
                if(!aFilePath.Contains("."))
                {
                    // A path with no dot anywhere gets ".wkf", e.g. "out/flow" becomes
                    // "out/flow.wkf"; a dot in a folder name, as in "my.dir/flow", counts too, so
                    // nothing is appended then.
                    aFilePath = aFilePath + ".wkf";
                }
                // Testa se a pasta existe
                if(!Directory.Exists(Path.GetDirectoryName(aFilePath)))
                {
                    // Cria a pasta
                    Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
                }
                // Declara e instancia o objeto de serializaÃ§Ã£o
                XmlSerializer tmpXmlSerializer = new XmlSerializer(this.GetType());
                // Declara e instancia o objeto streamWriter
                tmpStreamWriter = new StreamWriter(aFilePath, false, Encoding.UTF8);
                // Salva o arquivo
                tmpXmlSerializer.Serialize(tmpStreamWriter, this);
                // Retorna true
                return true;
            }
            else
            {
                // Retorna false
                return false;
            }
        }
        catch
        {
            // Retorna false
            return false;
        }
        finally
        {
            // Testa se o arquivo nÃ£o Ã© nulo
            if(tmpStreamWriter != null)
            {
                // Fecha o arquivo
                tmpStreamWriter.Close();
            }
        }
    }

    // MÃ©todo para montar o detalhe dos valores que precisam ser passados para executar o workflow
    public ObjectDetail GetInputValueObjectDetail()
    {
        // Builds the list of values a caller must supply before running: the same attributes
        // GetElements returns for WorkflowInput, cast back from object, in activity order.
        ObjectDetail result = new ObjectDetail()
        {
            Attributes = GetElements(WorkflowElementKind.WorkflowInput).Cast<ObjectAttribute>().ToList()
        };
        return result;
    }

    // MÃ©todo para aplicar os valores de entrada nas atividades deste workflow
    public TaskLog ApplyInputValueObjectDetail (ObjectDetail aInputValueObjectDetail)
    {
        // Errors are gathered rather than thrown, and one missing value does not stop the
        // remaining inputs from being filled.
        TaskLog resultTaskLog = new TaskLog();
        List<WorkflowActivity> tmpActivityList = this.mySequenceBranch.GetActivities();
        // Percorre a lista de todas as atividades dentro do branch principal e os branchs filhos
        foreach(WorkflowActivity tmpActivity in tmpActivityList)
        {
            // Testa se o grupo e o atributo do workflow existem dentro da configuraÃ§Ã£o de entrada
            foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Inputs)
            {
                if(tmpObjectAttribute.IsValueSpecificableOutOfDesign())
                {
                    // The supplied attribute is matched by the attribute's GroupId and Name
                    // together, so two activities can have inputs with the same name in different
                    // groups.
                    ObjectAttribute tmpNewObjectAttribute = aInputValueObjectDetail.GetAttributeWithGroupIdAndName(tmpObjectAttribute.GroupId, tmpObjectAttribute.Name);
                    // Reports an error only when the input is marked required with high criticity,
                    // nothing was supplied, and the default is exactly the empty string; a null
                    // default does not trigger this error.
                    if (tmpObjectAttribute.ValueConstraintStatement != null && tmpObjectAttribute.ValueConstraintStatement.GetAttributeCriticity("IsRequired") == ObjectAttributeValueConstraintStatement.InformationCriticity.High && tmpNewObjectAttribute == null && tmpObjectAttribute.DefaultValue == "")
                    {
                        resultTaskLog.AddTaskError("Activity input value not specified.", TaskResult.TaskResultCriticality.VeryHigh, "", "No value specified for the activity input with name '" + tmpObjectAttribute.Name + "' of the activity called '" + tmpActivity.Name + "'.", "CONFIGURATIONMISSING");
                    }
                    else
                    {
                        // Testa se ele existe
                        if(tmpNewObjectAttribute != null)
                        {
                            // Joga os valores do atributo da entrada dentro do atributo do workflow
                            tmpObjectAttribute.SetValues(tmpNewObjectAttribute.Values);
                        }
                    }
                }
            }
        }
        // An empty log means every required input had a value or a non-empty default; inputs with
        // nothing supplied keep their current values.
        return resultTaskLog;
    }

    // MÃ©todo para pegar a definiÃ§Ã£o de configuraÃ§Ãµes do workflow
    public ConfigurationDefinition GetConfigurationSettings()
    {
        // Produces one configuration statement per accepted format of each configurable input and
        // output, e.g. an input with two format names yields two statements.
        ConfigurationDefinition result = new ConfigurationDefinition();
        // Percorre as atividades que sÃ£o da classe WorkflowActivity
        foreach(WorkflowActivity tmpActivity in GetElements(WorkflowElementKind.Activity))
        {
            // Percorre os inputs de cada atividade
            foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Inputs)
            {
                if(tmpObjectAttribute.IsConfigurable() == true)
                {
                    // Percorre os InformationFormats aceitos por cada atributo
                    foreach(string tmpInformationFormatUniqueName in tmpObjectAttribute.AvailableInformationFormatUniqueNames)
                    {
                        // Cria a nova configuraÃ§Ã£o
                        InformationConfigurationStatement tmpConfigurationStatement = new InformationConfigurationStatement();
                        // Configura os atributos da configuraÃ§Ã£o
                        tmpConfigurationStatement.TargetGroupId = tmpActivity.Name;
                        tmpConfigurationStatement.TargetGroupTitle = tmpActivity.Title;
                        tmpConfigurationStatement.InformationFormatUniqueName = tmpInformationFormatUniqueName;
                        tmpConfigurationStatement.TargetKind = WorkflowElementKind.ActivityInput.ToString();
                        tmpConfigurationStatement.TargetId = tmpObjectAttribute.Name;
                        tmpConfigurationStatement.TargetTitle = tmpObjectAttribute.Title;
                        // Testa se a configuraÃ§Ã£o de referÃªncia Ã© nula
                        if(tmpObjectAttribute.Configuration != null)
                        {
                            // The current configuration's references and levels are copied as a
                            // starting point; an attribute without one yields a statement with
                            // only its target and format set.
                            tmpConfigurationStatement.SettingsDefinitionReference = tmpObjectAttribute.Configuration.SettingsDefinitionReference;
                            tmpConfigurationStatement.SettingsSpecificationLevels = tmpObjectAttribute.Configuration.SettingsSpecificationLevels;
                            tmpConfigurationStatement.SchemaDefinitionReference = tmpObjectAttribute.Configuration.SchemaDefinitionReference;
                            tmpConfigurationStatement.SchemaSpecificationLevels = tmpObjectAttribute.Configuration.SchemaSpecificationLevels;
                        }
                        // Adiciona na definiÃ§Ã£o
                        result.InformationConfigurationStatements.Add(tmpConfigurationStatement);
                    }
                }
            }
            // Outputs are described exactly like inputs, differing only in the ActivityOutput
            // kind.
            foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Outputs)
            {
                if(tmpObjectAttribute.IsConfigurable() == true)
                {
                    // Percorre os InformationFormats aceitos por cada atributo
                    foreach(string tmpInformationFormatUniqueName in tmpObjectAttribute.AvailableInformationFormatUniqueNames)
                    {
                        // Cria a nova configuraÃ§Ã£o
                        InformationConfigurationStatement tmpConfigurationStatement = new InformationConfigurationStatement();
                        // Configura os atributos da configuraÃ§Ã£o
                        tmpConfigurationStatement.TargetGroupId = tmpActivity.Name;
                        tmpConfigurationStatement.TargetGroupTitle = tmpActivity.Title;
                        tmpConfigurationStatement.InformationFormatUniqueName = tmpInformationFormatUniqueName;
                        tmpConfigurationStatement.TargetKind = WorkflowElementKind.ActivityOutput.ToString();
                        tmpConfigurationStatement.TargetId = tmpObjectAttribute.Name;
                        tmpConfigurationStatement.TargetTitle = tmpObjectAttribute.Title;
                        // Testa se a configuraÃ§Ã£o de referÃªncia Ã© nula
                        if(tmpObjectAttribute.Configuration != null)
                        {
                            tmpConfigurationStatement.SettingsDefinitionReference = tmpObjectAttribute.Configuration.SettingsDefinitionReference;
                            tmpConfigurationStatement.SettingsSpecificationLevels = tmpObjectAttribute.Configuration.SettingsSpecificationLevels;
                            tmpConfigurationStatement.SchemaDefinitionReference = tmpObjectAttribute.Configuration.SchemaDefinitionReference;
                            tmpConfigurationStatement.SchemaSpecificationLevels = tmpObjectAttribute.Configuration.SchemaSpecificationLevels;
                        }
                        // Adiciona na definiÃ§Ã£o
                        result.InformationConfigurationStatements.Add(tmpConfigurationStatement);
                    }
                }
            }
        }
        return result;
    }

    // MÃ©todo para aplicar as definiÃ§Ãµes de configuraÃ§Ãµes no workflow
    public TaskLog ApplyConfigurationSettings(ConfigurationDefinition aConfigurationSettings)
    {
        // Applies settings to activity inputs only; statements with the ActivityOutput kind
        // produced by GetConfigurationSettings are not read here.
        TaskLog resultTaskLog = new TaskLog();
        List<WorkflowActivity> tmpActivityList = this.mySequenceBranch.GetActivities();
        // Percorre a lista de todas as atividades dentro do branch principal e os branchs filhos
        foreach(WorkflowActivity tmpActivity in tmpActivityList)
        {
            // Testa se o grupo e o atributo do workflow existem dentro da configuraÃ§Ã£o de entrada
            foreach(ObjectAttribute tmpObjectAttribute in tmpActivity.Inputs)
            {
                if(tmpObjectAttribute.IsConfigurable() == true)
                {
                    // Busca a lista de declaraÃ§Ãµes pelo id do atributo
                    List<InformationConfigurationStatement> tmpList = aConfigurationSettings.GetConfigurationStatements(tmpObjectAttribute.Name, WorkflowElementKind.ActivityInput.ToString(), tmpActivity.Name);
                    // The non-short-circuit & evaluates both sides, which changes nothing here
                    // since neither has side effects; a required input with no statements is
                    // reported and left unchanged.
                    if(tmpObjectAttribute.ConfigurationRequirementLevel == raldelio.data.information.InformationRequirementLevel.Required & tmpList.Count == 0)
                    {
                        resultTaskLog.AddTaskError("Activity input not configured.", TaskResult.TaskResultCriticality.VeryHigh, "", "No configuration file defined for the activity input with name '" + tmpObjectAttribute.Name + "' of the activity called '" + tmpActivity.Name + "'.", "CONFIGURATIONMISSING");
                    }
                    else
                    {
                        if(tmpList.Count > 0)
                        {
                            foreach(InformationConfigurationStatement tmpInformationConfigurationStatement in tmpList)
                            {
                                // Only a statement whose format equals the attribute's current
                                // configured format is applied, so an attribute with no
                                // configuration yet receives nothing from this loop.
                                if(tmpObjectAttribute.Configuration != null && tmpInformationConfigurationStatement.InformationFormatUniqueName.Equals(tmpObjectAttribute.Configuration.InformationFormatUniqueName))
                                {
                                    // A new statement object replaces the old one instead of
                                    // editing it, so the statement passed in and the one it was
                                    // copied from are not changed.
                                    tmpObjectAttribute.Configuration = new InformationConfigurationStatement();
                                    tmpObjectAttribute.Configuration.SettingsDefinitionReference = tmpInformationConfigurationStatement.SettingsDefinitionReference;
                                    tmpObjectAttribute.Configuration.SettingsSpecificationLevels = tmpInformationConfigurationStatement.SettingsSpecificationLevels;
                                    tmpObjectAttribute.Configuration.SchemaDefinitionReference = tmpInformationConfigurationStatement.SchemaDefinitionReference;
                                    tmpObjectAttribute.Configuration.SchemaSpecificationLevels = tmpInformationConfigurationStatement.SchemaSpecificationLevels;
                                    tmpObjectAttribute.Configuration.InformationFormatUniqueName = tmpInformationConfigurationStatement.InformationFormatUniqueName;
                                    // Stops at the first matching statement; later statements for
                                    // the same format are ignored.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Each entry in the log names an input that is required but has no configuration statement
        // at all.
        return resultTaskLog;
    }
}

}

using raldelio.business.context;
using raldelio.business.entities;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.tracking;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace raldelio.data.context
{
        [Serializable]
    public class DataContext :MarshalByRefObject
    {
        /// <summary>
        /// Unique alphanumeric Id specifying the DataContext
        /// </summary>
        public string Id
        {
            get { return this.myId; }
            set { this.myId = value; }
        }

        /// <summary>
        /// Hashtable of DataSets indexed by their DataSet name
        /// </summary>
        public Hashtable DataSets
        {
            get
            {
                if (this.myDataSets == null) this.myDataSets = new Hashtable();
                return this.myDataSets;
            }
        }

        /// <summary>
        /// Hashtable of BusinessDataContexts indexed by their BusinessDataContext name
        /// </summary>
        [NonSerialized]
        private Hashtable myBusinessDataContextElements;

        /// <summary>
        /// Hashtable of all persistent values
        /// </summary>
        public Hashtable PersistentElements
        {
            get
            {
                if (this.myPersistentElements == null) this.myPersistentElements = new Hashtable();
                return this.myPersistentElements;
            }
        }

        /// <summary>
        /// Hashtable of all temporary values
        /// </summary>
        public Hashtable TemporaryElements
        {
            get
            {
                if (this.myTemporaryElements == null) this.myTemporaryElements = new Hashtable();
                return this.myTemporaryElements;
            }
        }

        /// <summary>
        /// Hashtable of all system values
        /// </summary>

        public Hashtable SystemElements
        {
            get
            {
                if (this.mySystemElements == null) this.mySystemElements = new Hashtable();
                return this.mySystemElements;
            }
        }


        //Id
        private string myId;
        //DataSets
        private Hashtable myDataSets = new Hashtable();
        //persistent elements
        private Hashtable myPersistentElements = new Hashtable();
        //temporary elements
        private Hashtable myTemporaryElements = new Hashtable();
        //system elements
        private Hashtable mySystemElements = new Hashtable();

        /// <summary>
        /// Standard constructor
        /// </summary>
        public DataContext() 
        {
            this.myDataSets = new Hashtable();
            this.myPersistentElements = new Hashtable();
            this.myTemporaryElements = new Hashtable();
            this.myBusinessDataContextElements = new Hashtable();
        }

        public override Object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Add a businessDataContext to busienssDataContextElements collection
        /// </summary>
        /// <param name="aName">Name of the BusinessDataContext</param>
        /// <param name="aBusinessDataContext">BusinssDataContext to add</param>
        public void AddBusinessDataContext(String aName, BusinessDataContext aBusinessDataContext)
        {
            aName = aName.ToUpper();
            if (!this.myBusinessDataContextElements.ContainsKey(aName))
            {
                this.myBusinessDataContextElements.Add(aName, aBusinessDataContext);
            }
        }

        /// <summary>
        /// Add a value to the data context
        /// </summary>
        /// <param name="aName">the name of the element to add</param>
        /// <param name="aBusinessEntityId">the business entity id of the element</param>
        /// <param name="aValue">the value of the element</param>
        /// <param name="aPersistenceMode">type of element persistence</param>
        public void AddDynamicElement(String aName, String aBusinessEntityId, Object aElement, InformationPersistenceLevel aPersistenceMode)
        {
            if (aBusinessEntityId != null)
            {
                aName = aBusinessEntityId.ToUpper() + "$" + aName;
            }
            else
            {
                aName = "$" + aName;
            }

            if (aPersistenceMode == InformationPersistenceLevel.Temporary)
            {
                if (this.myTemporaryElements.Contains(aName))
                {
                    this.myTemporaryElements.Remove(aName);
                }
                this.myTemporaryElements.Add(aName, aElement);
            }
            else
            {
                if (this.myPersistentElements.Contains(aName))
                {
                    this.myPersistentElements.Remove(aName);
                }
                this.myPersistentElements.Add(aName, aElement);
            }
        }

        /// <summary>
        /// Add a value in the context
        /// </summary>
        /// <param name="aName">the name of element to add</param>
        /// <param name="aBusinessEntity">the business entity of the element</param>
        /// <param name="aValue">the element to add</param>
        /// <param name="aPersistenceMode">type of element persistence</param>
        public void AddDynamicElement(String aName, BusinessEntity aBusinessEntity, Object aElement, InformationPersistenceLevel aPersistenceMode)
        {
            this.AddDynamicElement(aName, aBusinessEntity.Name, aElement, aPersistenceMode);
        }

        /// <summary>
        /// Add a value in the context
        /// </summary>
        /// <param name="aName">the name of element to add</param>
        /// <param name="aBasicBusinessEntity">the business entity of the element</param>
        /// <param name="aValue">the element to add</param>
        /// <param name="aPersistenceMode">type of element persistence</param>
        public void AddDynamicElement(String aName, BasicBusinessEntity aBasicBusinessEntity, Object aElement, InformationPersistenceLevel aPersistenceMode)
        {
            this.AddDynamicElement(aName, aBasicBusinessEntity.ToString(), aElement, aPersistenceMode);
        }

        /// <summary>
        /// Add an element in the data system section
        /// </summary>
        /// <param name="aName">name of the element</param>
        /// <param name="aElement">indata element object</param>
        public void AddSystemElement(String aName, Object aElement)
        {
            this.AddDynamicElement(aName, "Data_System", aElement, InformationPersistenceLevel.Persistent);
        }

        /// <summary>
        /// Add a dataset to this context
        /// </summary>
        /// <param name="aName">name of the dataset</param>
        /// <param name="aDataset">the dataset to add</param>
        public void AddDataSet(String aName, DataSet aDataSet)
        {
            if (this.myDataSets.Contains(aName.ToUpper()))
            {
                this.myDataSets.Remove(aName.ToUpper());
            }
            this.myDataSets.Add(aName.ToUpper(), aDataSet);
        }

        /// <summary>
        /// Clear the content of the Persistent elements
        /// </summary>
        public void ClearPersistentElements()
        {
            this.myPersistentElements.Clear();

        }

        /// <summary>
        /// Clear the content of the Temporaries elements
        /// </summary>
        public void ClearTemporaryElements()
        {
            this.myTemporaryElements.Clear();
        }

        /// <summary>
        /// Clear the DataSets, Persistents and Temporaries collections
        /// </summary>
        public void Clear()
        {
            this.myDataSets.Clear();

            this.myPersistentElements.Clear();
            this.myTemporaryElements.Clear();
        }

        /// <summary>
        /// REmove a BusinessDataContext from the busienssDataContextElements
        /// </summary>
        /// <param name="aName">name of the BusinesDataContext to remove</param>
        public void RemoveBusinessDataContext(String aName)
        {
            aName = aName.ToUpper();
            if (this.myBusinessDataContextElements.ContainsKey(aName))
            {
                this.myBusinessDataContextElements.Remove(aName);
            }
        }

        /// <summary>
        /// Merge a businessDataContext in this context
        /// </summary>
        /// <param name="aBusinessDataContext">BusinessDataContext to merge</param>
        public void Merge(BusinessDataContext aBusinessDataContext)
        {
            if (aBusinessDataContext != null)
            {
                this.Merge(aBusinessDataContext.GetDataContext());
                aBusinessDataContext.SetDataContext(this);
            }
        }

        /// <summary>
        /// Merge a other dataContext in this context
        /// </summary>
        /// <param name="aDataContext">DataContext to merge</param>
        public void Merge(DataContext aDataContext)
        {
            if (aDataContext == null)
                return;

            foreach (DictionaryEntry lEntry in aDataContext.myBusinessDataContextElements)
            {
                if (!this.myBusinessDataContextElements.Contains(lEntry.Key))
                {
                    this.myBusinessDataContextElements.Add(lEntry.Key, lEntry.Value);
                }
            }
            foreach (DictionaryEntry lEntry in aDataContext.myDataSets)
            {
                if (!this.myDataSets.Contains(lEntry.Key))
                {
                    this.myDataSets.Add(lEntry.Key, lEntry.Value);
                }
            }

            foreach (DictionaryEntry lEntry in aDataContext.myPersistentElements)
            {
                if (!this.myPersistentElements.Contains(lEntry.Key))
                {
                    this.myPersistentElements.Add(lEntry.Key, lEntry.Value);
                }
            }
            foreach (DictionaryEntry lEntry in aDataContext.mySystemElements)
            {
                if (!this.mySystemElements.Contains(lEntry.Key))
                {
                    this.mySystemElements.Add(lEntry.Key, lEntry.Value);
                }
            }
            foreach (DictionaryEntry lEntry in aDataContext.myTemporaryElements)
            {
                if (!this.myTemporaryElements.Contains(lEntry.Key))
                {
                    this.myTemporaryElements.Add(lEntry.Key, lEntry.Value);
                }
            }
            return;
        }

        /// <summary>
        /// Get the businessDataContext in this BusinessDataContextElements collection
        /// </summary>
        /// <param name="aName">name of the BusinessDataContext</param>
        /// <returns>The BusinessDataContext. Returns null if it doesn't exist</returns>
        public BusinessDataContext GetBusinessDataContext(String aName)
        {
            aName = aName.ToUpper();
            if (this.myBusinessDataContextElements.Contains(aName))
            {
                return (BusinessDataContext)this.myBusinessDataContextElements[aName];
            }
            return null;
        }

        /// <summary>
        /// Get the value of specified element
        /// </summary>
        /// <param name="aName">the name of the element to get</param>
        /// <param name="aBusinessEntityId">the business entity name of the element</param>
        /// <returns>the element value. Null if the element does not exist in the context</returns>
        public Object GetDynamicElement(String aName, String aBusinessEntityId)
        {
            if (aBusinessEntityId != null)
            {
                aName = aBusinessEntityId.ToUpper() + "$" + aName;
            }
            else
            {
                aName = "$" + aName;
            }

            if (this.myPersistentElements.Contains(aName))
                return this.myPersistentElements[aName];

            if (this.myTemporaryElements.Contains(aName))
                return this.myTemporaryElements[aName];

            return null;
        }

        /// <summary>
        /// Get the value of specified element
        /// </summary>
        /// <param name="aName">the name of the elemnet to get</param>
        /// <param name="aBusinessEntity">the business entity of the element</param>
        /// <returns>the element value. Null if the element does not exist in the context</returns>
        public Object GetDynamicElement(String aName, BusinessEntity aBusinessEntity)
        {
            return this.GetDynamicElement(aName, aBusinessEntity.Name);
        }

        /// <summary>
        /// Get the value of a specified element
        /// </summary>
        /// <param name="aName">the name of the element to get</param>
        /// <param name="aBasicBusinessEntity">the business entity of the element to get</param>
        /// <returns>The element value. Null if the element does not exist in the context</returns>
        public Object GetDynamicElement(String aName, BasicBusinessEntity aBasicBusinessEntity)
        {
            return this.GetDynamicElement(aName, aBasicBusinessEntity.ToString());
        }

        /// <summary>
        /// Get an element from the data module system
        /// </summary>
        /// <param name="aName">name of the element</param>
        /// <returns>The element value. Null if the element does not exist in the context</returns>
        public Object GetSystemElement(String aName)
        {
            return this.GetDynamicElement(aName, "Data_System");
        }

        /// <summary>
        /// Get a dataSet in this context
        /// </summary>
        /// <param name="aName">name of the dataset</param>
        /// <returns>The DataSet. Returns null if the DataSet doesn't exist</returns>
        public DataSet GetDataSetWithName(String aName)
        {
            if(this.myDataSets.Contains(aName.ToUpper()))
                return (DataSet)this.myDataSets[aName.ToUpper()];
            return null;
        }

        /// <summary>
        /// Save the DataContext to the given file path
        /// </summary>
        /// <param name="aFilePath">File path of the file to save task instance data</param>
        /// <returns>true if the save action worked</returns>
        public bool Save(string aFilePath)
        {
            Stream lStream = null;
            bool isSaved = false;

            try
            {
                lStream = File.Open(aFilePath, FileMode.Create);
                BinaryFormatter lBinaryFormatter = new BinaryFormatter();
                lBinaryFormatter.Serialize(lStream, this);
                isSaved = true;
            }
            catch
            {
                isSaved = false;
            }
            finally
            {
                if (lStream != null)
                    lStream.Close();
            }
            return isSaved;
        }

        /// <summary>
        /// Load a DataContext saved at the given file path
        /// </summary>
        /// <param name="aFilePath">File path of the file containing task context to load</param>
        /// <param name="aTaskLog" mandatory="yes" directionMode="externalDependant">may contains error messages</param>
        /// <returns>return the DataContext instance. Returns null if an error occurs</returns>
        public static DataContext Load(string aFilePath, ref TaskLog aTaskLog)
        {
            DataContext taskContext = null;
            Stream lStream = null;

            try
            {
                lStream = File.Open(aFilePath, FileMode.Open);
                BinaryFormatter lBinaryFormatter = new BinaryFormatter();
                taskContext = (DataContext)lBinaryFormatter.Deserialize(lStream);
                if (taskContext != null && taskContext.myBusinessDataContextElements == null)
                    taskContext.myBusinessDataContextElements = new Hashtable();
            }
            catch (Exception lException)
            {
                aTaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.High, "");
            }
            finally
            {
                if (lStream != null) 
                    lStream.Close();
            }
            return taskContext;
        }

    }
}

/*
 * Turns the schema item into a container with a collection of sub-items and two flags for generic
 * sub-groups and sub-objects. The serialized list is rebuilt from the live collection each time
 * the collection is replaced or raises CollectionChanged; the link runs only in that direction.
 * AddSubMetaObject keeps the collection sorted by replacing it with a sorted copy. Clone copies
 * the group and then recursively clones each child into the copy; each child attaches itself
 * through the parent's SubMetaObjects.Add.
 */
namespace pbl_bizLibEcm_blb.classes.schema
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using raldelio.business.entities;
    using raldelio.data.@global;
    using raldelio.data.objects;
    using pbl_bizLibBpm_blb.classes.actions;
    
    /// <summary>
    /// A schema item that holds sub-items. For XML, the children are serialized through
    /// _SubMetaObjects, a copy kept in step with SubMetaObjects.
    /// </summary>
    [XmlRootAttribute("metaObjectGroup", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
    [XmlTypeAttribute("MetaObjectGroup", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [Serializable()]
    public class MetaObjectGroup : MetaObject
    {
        
        private ObservableCollection<MetaObject> mySubMetaObjects;
        
        /// <summary>
        /// Both flags are set to true only by the parameterless constructor; the named constructor
        /// leaves them false.
        /// </summary>
        private bool myDoesAllowGenericSubGroups;
        
        private bool myDoesAllowGenericSubObjects;
        
        /// <summary>
        /// XmlSerializer and Clone use this constructor. Unlike the named constructor, it leaves
        /// Kind at Object, the value set by MetaObject(String).
        /// </summary>
        public MetaObjectGroup() : 
                base("MetaObjectGroup_")
        {
            // Assigning through the property attaches the change handler and starts
            // _SubMetaObjects as an empty list.
            this.SubMetaObjects = new ObservableCollection<MetaObject>();
            this.myDoesAllowGenericSubGroups = true;
            this.myDoesAllowGenericSubObjects = true;
        }
        
        /// <summary>
        /// Sets Kind to Group and restates the default bounds and a null image; the flags keep
        /// their false default.
        /// </summary>
        public MetaObjectGroup(string aNamePreffix) : 
                base(aNamePreffix)
        {
            this.Kind = MetaObjectKind.Group;
            this.MinOccurences = 0;
            this.MaxOccurences = -1;
            this.ImageFileName = null;
            this.SubMetaObjects = new ObservableCollection<MetaObject>();
        }

        private System.Collections.Generic.List<MetaObject> mySubMetaObjectList;

        /// <summary>
        /// Assigning this list directly does not change SubMetaObjects.
        /// </summary>
        [XmlArrayAttribute("subMetaObjects")]
        [XmlArrayItemAttribute("subMetaObject")]
        public System.Collections.Generic.List<MetaObject> _SubMetaObjects {
            get {
                return this.mySubMetaObjectList;
            }
            set {
                this.mySubMetaObjectList = value;
            }
        }
        
        /// <summary>
        /// Assigning the same instance does nothing. A new collection is wired up, copied into the
        /// snapshot and announced.
        /// </summary>
        [XmlIgnoreAttribute()]
        public ObservableCollection<MetaObject> SubMetaObjects {
            get {
                return this.mySubMetaObjects;
            }
            set {
                if ((this.mySubMetaObjects != value)) {
                    this.mySubMetaObjects = value;
                    // This snapshot is what gets serialized; the handler keeps it in step with
                    // changes made in place.
                    this.mySubMetaObjects.CollectionChanged += this.SubMetaObjects_CollectionChanged;
                    this._SubMetaObjects = new System.Collections.Generic.List<MetaObject>(this.mySubMetaObjects);
                    this.RaizePropertyChanged("SubMetaObjects");
                }
            }
        }
        
        [XmlElementAttribute("DoesAllowGenericSubGroups")]
        public bool DoesAllowGenericSubGroups {
            get {
                return this.myDoesAllowGenericSubGroups;
            }
            set {
                this.myDoesAllowGenericSubGroups = value;
            }
        }
        
        [XmlElementAttribute("DoesAllowGenericSubObjects")]
        public bool DoesAllowGenericSubObjects {
            get {
                return this.myDoesAllowGenericSubObjects;
            }
            set {
                this.myDoesAllowGenericSubObjects = value;
            }
        }
        
        /// <summary>
        /// The handler stays attached to collections that were replaced earlier, so the sender
        /// check makes sure only the current collection can overwrite the snapshot.
        /// </summary>
        private void SubMetaObjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if ((sender == this.mySubMetaObjects)) {
                this._SubMetaObjects = new System.Collections.Generic.List<MetaObject>(this.mySubMetaObjects);
            }
        }
        
        /// <summary>
        /// A null argument is ignored. For example, adding group "Z" to [object "X"] gives the sort
        /// keys "A_Z" and "B_X", so the result is [Z, X]. The new collection goes through the
        /// setter, which rewires the handler, refreshes the snapshot and raises PropertyChanged.
        /// </summary>
        public void AddSubMetaObject(MetaObject aMetaObject)
        {
            if ((aMetaObject == null)) {
                return;
            }
            this.SubMetaObjects.Add(aMetaObject);
            if ((this.SubMetaObjects == null)) {
                return;
            }
            // Groups are sorted before objects, then by name, through the "A_" and "B_" prefixes.
            this.SubMetaObjects = new ObservableCollection<MetaObject>(this.SubMetaObjects.OrderBy(lData => ((lData is MetaObjectGroup) ? "A_" : "B_") + lData.Name));
        }
        
        /// <summary>
        /// This method is declared without override, so calling Clone through a MetaObject
        /// reference runs MetaObject.Clone and returns a plain, childless MetaObject.
        /// </summary>
        public MetaObjectGroup Clone(MetaObjectGroup aParentMetaObjectGroup = null)
        {
            if ((aParentMetaObjectGroup == null)) {
                aParentMetaObjectGroup = this.Group;
            }
            MetaObjectGroup lClone = new MetaObjectGroup();
            lClone.Description = this.Description.Clone();
            lClone.Title = this.Title.Clone();
            lClone.Group = aParentMetaObjectGroup;
            lClone.MaxOccurences = this.MaxOccurences;
            lClone.MinOccurences = this.MinOccurences;
            if ((aParentMetaObjectGroup != null)) {
                aParentMetaObjectGroup.SubMetaObjects.Add(lClone);
            }
            // Each child's Clone adds itself to lClone.SubMetaObjects, so the copies keep the
            // source order and are not re-sorted.
            foreach (MetaObject lSubMetaObject in this.SubMetaObjects) {
                // The cast is needed because of the hiding above; without it, sub-groups would be
                // copied as plain MetaObjects and lose their children.
                if ((lSubMetaObject is MetaObjectGroup)) {
                    ((MetaObjectGroup)(lSubMetaObject)).Clone(lClone);
                }
                else {
                    lSubMetaObject.Clone(lClone);
                }
            }
            return lClone;
        }
    }
}

/*
 * Models one item of a schema tree: its kind, its occurrence bounds with a criticity for each
 * bound, an optional business entity, a detail object, an image file name and a set of BPM
 * actions. Most setters raise PropertyChanged through RaizePropertyChanged so that bound views
 * follow edits. BusinessEntity and Actions are left out of XML and are mirrored by serialized id
 * fields: setting BusinessEntity fills BusinessEntityId, and any change to the actions collection
 * rebuilds _ActionIds. Group links an item to its parent MetaObjectGroup; IsDescendantOf walks up
 * those links, while ApplyVisibility, Lock and Unlock walk down through sub-items when the
 * instance is a group.
 */
namespace pbl_bizLibEcm_blb.classes.schema
{
    using System.Xml.Serialization;
    using raldelio.business.entities;
    using raldelio.data.objects;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    
    
    using pbl_bizLibBpm_blb.classes.actions;
    using raldelio.data.global;
    
    
    /// <summary>
    /// XmlInclude lets XmlSerializer accept a MetaObjectGroup wherever a MetaObject is declared,
    /// such as the items of a group's subMetaObjects list.
    /// </summary>
    [XmlRootAttribute("metaObject", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
    [XmlTypeAttribute("MetaObject", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [Serializable()]
    [XmlIncludeAttribute(typeof(MetaObjectGroup))]
    public class MetaObject : BaseObject, INotifyPropertyChanged
    {
        
        /// <summary>
        /// The constructor sets this to Object again; only MetaObjectGroup's named constructor
        /// changes it to Group.
        /// </summary>
        private MetaObjectKind myKind = MetaObjectKind.Object;
        
        /// <summary>
        /// The default bounds are 0 and -1. MinOccurences clamps negative values to 0, but
        /// MaxOccurences stores any value, so the -1 default is kept.
        /// </summary>
        private Int32 myMinOccurences = 0;
        
        private Int32 myMaxOccurences = -1;
        
        /// <summary>
        /// Both bounds start with High criticity.
        /// </summary>
        private ObjectAttributeValueConstraintStatement.InformationCriticity myMinOccurencesCriticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High;
        
        private ObjectAttributeValueConstraintStatement.InformationCriticity myMaxOccurencesCriticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High;
        
        private MetaObjectGroup myGroup = null;
        
        /// <summary>
        /// Detail starts as a fresh ObjectDetail, so it is not null until a caller replaces it.
        /// </summary>
        private ObjectDetail myDetail = new ObjectDetail();
        
        private String myImageFileName = null;
        
        private BusinessEntity myBusinessEntity = null;
        
        /// <summary>
        /// The constructor subscribes Actions_CollectionChanged to this initial collection, so
        /// adding or removing actions in place refreshes _ActionIds.
        /// </summary>
        private ObservableCollection<BpmAction> myActions = new ObservableCollection<BpmAction>();
        
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it passes the name prefix
        /// "MetaObject_" to the named constructor.
        /// </summary>
        public MetaObject() : 
                this(@"MetaObject_")
        {
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The prefix and BasicBusinessEntity.MetaObject are handed to BaseObject; MetaObjectGroup
        /// passes its own prefix through here.
        /// </summary>
        public MetaObject(String aNamePreffix) : 
                base(aNamePreffix, BasicBusinessEntity.MetaObject)
        {
            myKind = MetaObjectKind.Object;
            myActions.CollectionChanged += new NotifyCollectionChangedEventHandler(Actions_CollectionChanged);
        }

        
        private string myBusinessEntityId;
        
        /// <summary>
        /// Stays null until the actions collection first changes or the setter is called; after
        /// that it holds one entry per action, in collection order.
        /// </summary>
        private System.Collections.Generic.List<string> myActionIds;
        
        /// <summary>
        /// Kind is not serialized, so an item read from XML keeps the value set by its constructor.
        /// </summary>
        [XmlIgnoreAttribute()]
        public MetaObjectKind Kind {
            get {
                return this.myKind;
            }
            set {
                this.myKind = value;
                this.RaizePropertyChanged("Kind");
            }
        }
        
        /// <summary>
        /// Has a plain setter with no notification. XML reads and writes this id, and setting it
        /// alone does not load or clear BusinessEntity.
        /// </summary>
        [XmlElementAttribute("businessEntityId")]
        public string BusinessEntityId {
            get {
                return this.myBusinessEntityId;
            }
            set {
                this.myBusinessEntityId = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public raldelio.business.entities.BusinessEntity BusinessEntity {
            get {
                return this.myBusinessEntity;
            }
            set {
                this.myBusinessEntity = value;
                // A null entity clears the id, so the serialized id always matches the last entity
                // assigned through this property.
                this.BusinessEntityId = (this.myBusinessEntity != null ? this.myBusinessEntity.Id : null);
                this.RaizePropertyChanged("BusinessEntity");
            }
        }
        
        [XmlElementAttribute("detail")]
        public raldelio.data.objects.ObjectDetail Detail {
            get {
                return this.myDetail;
            }
            set {
                this.myDetail = value;
                this.RaizePropertyChanged("Detail");
            }
        }
        
        [XmlIgnoreAttribute()]
        public MetaObjectGroup Group {
            get {
                return this.myGroup;
            }
            set {
                this.myGroup = value;
                this.RaizePropertyChanged("Group");
            }
        }
        
        [XmlElementAttribute("minOccurences")]
        public Int32 MinOccurences {
            get {
                return this.myMinOccurences;
            }
            set {
                // Negative input is clamped; for example, setting -3 stores 0.
                this.myMinOccurences = (value < 0 ? 0 : value);
                this.RaizePropertyChanged("MinOccurences");
            }
        }
        
        [XmlElementAttribute("maxOccurences")]
        public Int32 MaxOccurences {
            get {
                return this.myMaxOccurences;
            }
            set {
                this.myMaxOccurences = value;
                this.RaizePropertyChanged("MaxOccurences");
            }
        }
        
        [XmlElementAttribute("minOccurencesCriticity")]
        public raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity MinOccurencesCriticity {
            get {
                return this.myMinOccurencesCriticity;
            }
            set {
                this.myMinOccurencesCriticity = value;
                this.RaizePropertyChanged("MinOccurencesCriticity");
            }
        }
        
        [XmlElementAttribute("maxOccurencesCriticity")]
        public raldelio.data.objects.ObjectAttributeValueConstraintStatement.InformationCriticity MaxOccurencesCriticity {
            get {
                return this.myMaxOccurencesCriticity;
            }
            set {
                this.myMaxOccurencesCriticity = value;
                this.RaizePropertyChanged("MaxOccurencesCriticity");
            }
        }
        
        [XmlElementAttribute("imageFileName")]
        public String ImageFileName {
            get {
                return this.myImageFileName;
            }
            set {
                this.myImageFileName = value;
                this.RaizePropertyChanged("ImageFileName");
            }
        }
        
        /// <summary>
        /// Assigning the same instance does nothing. A different collection gets the change handler
        /// attached and has its ids rebuilt at once, and a PropertyChanged for "Actions" is raised.
        /// </summary>
        [XmlIgnoreAttribute()]
        public ObservableCollection<BpmAction> Actions {
            get {
                return this.myActions;
            }
            set {
                if ((this.myActions != value)) {
                    this.myActions = value;
                    this.myActions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Actions_CollectionChanged);
                    this.On_Actions_CollectionChanged();
                }
            }
        }
        
        /// <summary>
        /// This list exists only for XML. Assigning it, for example during deserialization, does
        /// not rebuild the Actions collection.
        /// </summary>
        [XmlArrayAttribute("actionIds")]
        [XmlArrayItemAttribute("actionId")]
        public System.Collections.Generic.List<string> _ActionIds {
            get {
                return this.myActionIds;
            }
            set {
                this.myActionIds = value;
            }
        }
        
        /// <summary>
        /// The method is protected so that MetaObjectGroup can raise notifications too; when no
        /// handler is attached, nothing happens.
        /// </summary>
        protected void RaizePropertyChanged(string aPropertyName)
        {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(aPropertyName));
            }
        }

        /// <summary>
        /// Only Description, Title, Group and the two occurrence bounds are copied. Kind, Detail,
        /// image, business entity, actions and criticities keep the values a new MetaObject starts
        /// with. With no argument, the clone joins this item's own group, so cloning item X inside
        /// group G adds a sibling copy of X to G.
        /// </summary>
        public virtual MetaObject Clone(MetaObjectGroup aParentMetaObjectGroup = null)
        {
            if ((aParentMetaObjectGroup == null)) {
                aParentMetaObjectGroup = this.Group;
            }
            MetaObject lClone = new MetaObject();
            lClone.Description = this.Description.Clone();
            lClone.Title = this.Title.Clone();
            lClone.Group = aParentMetaObjectGroup;
            lClone.MaxOccurences = this.MaxOccurences;
            lClone.MinOccurences = this.MinOccurences;
            if ((aParentMetaObjectGroup != null)) {
                // The clone is added straight to the parent's collection, not through
                // AddSubMetaObject, so it goes at the end unsorted. The parent's CollectionChanged
                // handler still refreshes its serialized list.
                aParentMetaObjectGroup.SubMetaObjects.Add(lClone);
            }
            return lClone;
        }
        
        /// <summary>
        /// Links the item to aBusinessEntity and takes its title for aVariantId.
        /// </summary>
        public void UpdateBusinessEntity(BusinessEntity aBusinessEntity, String aVariantId = "*")
        {
            this.BusinessEntity = aBusinessEntity;
            // A null entity only clears the link and leaves Title unchanged.
            if ((aBusinessEntity != null)) {
                this.Title.AddValue(aVariantId, aBusinessEntity.GetTitleLabel(aVariantId, "*"));
            }
        }
        
        /// <summary>
        /// The walk starts at this item's own Group, so an item is never a descendant of itself.
        /// Parents are compared by reference; for an item in B where B sits in A, calling
        /// IsDescendantOf(A) checks B and then A, and returns true.
        /// </summary>
        public bool IsDescendantOf(MetaObjectGroup aParentMetaObjectGroup)
        {
            MetaObject lParent = this.Group;
            while ((lParent != null)) {
                if ((lParent == aParentMetaObjectGroup)) {
                    return true;
                }
                lParent = lParent.Group;
            }
            return false;
        }
        
        private void On_Actions_CollectionChanged()
        {
            // The whole id list is rebuilt on every change. A null action gives an empty-string
            // id, so [x, null] becomes [x.Id, ""], and a null collection gives an empty list.
            this._ActionIds = ((this.myActions != null) ? this.myActions.Select(lData => (lData != null) ? lData.Id : "").ToList() : new List<String>());
            RaizePropertyChanged("Actions");
        }
        
        private void Actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.On_Actions_CollectionChanged();
        }
        
        /// <summary>
        /// The base is updated first. Only a group called with aIsRecursive set to true recurses,
        /// and it passes the flag down so the whole subtree is updated.
        /// </summary>
        public override void ApplyVisibility(ObjectVisibility aObjectVisibility, Boolean aIsRecursive = true)
        {
            base.ApplyVisibility(aObjectVisibility, aIsRecursive);
            if ((!(this is MetaObjectGroup) 
                        || (aIsRecursive == false))) {
                return;
            }
            foreach (MetaObject lSubMetaObject in ((MetaObjectGroup)(this)).SubMetaObjects) {
                lSubMetaObject.ApplyVisibility(aObjectVisibility, aIsRecursive);
            }
        }
        
        /// <summary>
        /// Follows the same pattern as ApplyVisibility: the base locks this item, and a group also
        /// locks every sub-item when recursive.
        /// </summary>
        public override void Lock(Boolean aIsRecursive = true)
        {
            base.Lock(aIsRecursive);
            if ((!(this is MetaObjectGroup) 
                        || (aIsRecursive == false))) {
                return;
            }
            foreach (MetaObject lSubMetaObject in ((MetaObjectGroup)(this)).SubMetaObjects) {
                lSubMetaObject.Lock(aIsRecursive);
            }
        }
        
        /// <summary>
        /// Mirrors Lock: a recursive call on a group unlocks the whole subtree below it.
        /// </summary>
        public override void Unlock(Boolean aIsRecursive = true)
        {
            base.Unlock(aIsRecursive);
            if ((!(this is MetaObjectGroup) 
                        || (aIsRecursive == false))) {
                return;
            }
            foreach (MetaObject lSubMetaObject in ((MetaObjectGroup)(this)).SubMetaObjects) {
                lSubMetaObject.Unlock(aIsRecursive);
            }
        }
        
        /// <summary>
        /// The Kind values. MetaObject's constructor sets Object and MetaObjectGroup's named
        /// constructor sets Group.
        /// </summary>
        public enum MetaObjectKind
        {
            
            Object,
            
            Group,
            
            Schema,
        }
    }
}

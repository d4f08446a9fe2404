/*
 * Describes a folder specification as an XML-serializable object: root folders, a sub-folder path
 * expression and element-value mappings. CollectionRoots itself is not serialized. Any replacement
 * of it, or any change in it, rebuilds _CollectionRootIds from the folders' Ids and raises
 * PropertyChanged for "CollectionRoots", so the serialized ids follow the observable collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using raldelio.data.objects;


namespace pbl_bizLibEcm_blb.classes.documents {
/// <summary>
/// Spezifikation von einem Ordner (mit seinen SubFolders).
/// </summary>
[Serializable]
[XmlType("DocumentSpecification", Namespace = "http://www.w3.org/2001/dkm.xsd")]
[XmlRoot("documentSpecification", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
public class DocumentSpecification: BaseObject, System.ComponentModel.INotifyPropertyChanged {

   private List<string> myCollectionRootIds = new List<string>();
   private System.Collections.ObjectModel.ObservableCollection<DocumentFolder> myCollectionRoots = new System.Collections.ObjectModel.ObservableCollection<DocumentFolder>();
   private raldelio.system.script.DataExpression mySubFolderRelativePath = new raldelio.system.script.DataExpression();
   /// <summary>
   /// Elementwerte. Mapping von Elementen + Wert von einem Model/Object
   /// </summary>
   private List<raldelio.data.mapping.ObjectMappingElement> myElementValues = new List<raldelio.data.mapping.ObjectMappingElement>();

   public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
   #region accessors

      /// <summary>
      /// Serialized form of CollectionRoots: one id per folder, in the same order, replaced by a
      /// new list in UpdateCollectionRoots. XML deserialization fills only this list; nothing in
      /// this class turns the ids back into folders.
      /// </summary>
      [XmlArray("CollectionRootIds")]
      [XmlArrayItem("CollectionRootId")]
      public List<string> _CollectionRootIds { get; set; }  // property _CollectionRootIds
      
      
      /// <summary>
      /// Left out of XML so that folders are stored only as their ids.
      /// </summary>
      [XmlIgnore()]
      public System.Collections.ObjectModel.ObservableCollection<DocumentFolder> CollectionRoots {
         get {
            return myCollectionRoots;
         }
         set {
            // Assigning the same instance again skips both the re-subscription and the change
            // notice.
            if (object.ReferenceEquals(myCollectionRoots, value)==false)
            {
               myCollectionRoots = value;
               // Null is accepted; UpdateCollectionRoots then sets the id list to an empty list.
               if (myCollectionRoots != null)
               {
                  // Subscribing means later Add, Remove or Replace calls on the new collection
                  // also refresh the ids.
                  myCollectionRoots.CollectionChanged += CollectionRoots_CollectionChanged;
               }
               UpdateCollectionRoots();
            } // if (object.ReferenceEquals(myCollectionRoots, value)==false)
         }
      }  // property CollectionRoots
      
      
      [XmlElement("SubFolderRelativePath")]
      public raldelio.system.script.DataExpression SubFolderRelativePath {
         get {
            return mySubFolderRelativePath;
         }
         set {
            // Unlike CollectionRoots, a change of this path raises no PropertyChanged.
            if (object.ReferenceEquals(mySubFolderRelativePath, value)==false)
            {
               mySubFolderRelativePath = value;
            } // if (object.ReferenceEquals(mySubFolderRelativePath, value)==false)
         }
      }  // property SubFolderRelativePath
      
      
      [XmlArray("ElementValues")]
      [XmlArrayItem("ElementValue")]
      public List<raldelio.data.mapping.ObjectMappingElement> ElementValues { 
         get {
            return myElementValues;
         }
         set {
            if (object.ReferenceEquals(myElementValues, value)==false) {
               myElementValues = value;
            }
         }
      }  // property ElementValues

   #endregion accessors
   

   public DocumentSpecification() {
      // The field initializer bypasses the setter, so the first collection has to be subscribed
      // here.
      myCollectionRoots.CollectionChanged += CollectionRoots_CollectionChanged;
   } // DocumentSpecification

   private void UpdateCollectionRoots() {
      // Example: folders with Id "f1", a null entry and Id "f2" give ["f1", "", "f2"]; the empty
      // string keeps positions aligned with the collection.
      List<string> vLocalList = (myCollectionRoots!=null) ? myCollectionRoots.Select(aFolder => aFolder != null ? aFolder.Id : "").ToList() : new List<string>();
      _CollectionRootIds = vLocalList;
      // Raised after the ids are replaced, so handlers already see the new _CollectionRootIds.
      RaizePropertyChanged("CollectionRoots");
   } // UpdateCollectionRoots
   
   private void CollectionRoots_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
   {
      UpdateCollectionRoots();
   } // CollectionRoots_CollectionChanged
   #region INPC Pattern

      protected void RaizePropertyChanged(string aPropertyName)
      {
         // With no subscribers the event is null and nothing is raised.
         if (PropertyChanged!=null)
         {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(aPropertyName));
         }
      }  // invoke PropertyChanged

   #endregion INPC Pattern
   
} // DocumentSpecification

} // pbl_bizLibEcm_blb.classes.documents

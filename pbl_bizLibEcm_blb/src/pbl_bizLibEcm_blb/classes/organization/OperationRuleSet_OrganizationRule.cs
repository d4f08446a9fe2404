/*
 * Holds an abstract organization rule for document packages: a kind (modify, move, copy or delete)
 * with an input and an output DocumentSpecification, each serialized as an XML element. The
 * parameterized constructor passes a fixed identifier to the OperationRuleSet base and replaces
 * missing specifications with empty ones. The parameterless constructor keeps the field defaults.
 */
using System;
using System.Xml.Serialization;
using raldelio.data.objects;
using raldelio.data.schema;
using pbl_bizLibEcm_blb.classes.documents;


namespace pbl_bizLibEcm_blb.classes.organization {
/// <summary>
/// Organisationsspezifikation: Regel für Ablage und Organisation von DocumentPackages.
/// </summary>
[Serializable]
[XmlType("OperationRuleSet_OrganizationRule", Namespace = "http://www.w3.org/2001/dkm.xsd")]
[XmlRoot(ElementName="operationRuleSet_OrganizationRule", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
public abstract class OperationRuleSet_OrganizationRule: OperationRuleSet {
   /// <summary>
   /// XmlSerializer writes the member name, so renaming a member changes the stored value.
   /// </summary>
   public enum OrganizationRuleKind {
      Modify,
      MoveTo,
      CopyTo,
      Delete
   } // OrganizationRuleKind
   
   /// <summary>
   /// Stays Modify when no kind is passed, or when the XML has no kind element.
   /// </summary>
   private OrganizationRuleKind myKind = OrganizationRuleKind.Modify;
   private DocumentSpecification myInputSpecification = new DocumentSpecification();
   private DocumentSpecification myOutputSpecification = new DocumentSpecification();

   #region accessors

      [XmlElement("kind")]
      public OrganizationRuleKind Kind {
         get {
            return myKind;
         }
         set {
            myKind = value;
         } 
      }  // property Kind

      [XmlElement("inputSpecification")]
      public DocumentSpecification InputSpecification {
         get {
            return myInputSpecification;
         }
         // The setter stores null as given; only the parameterized constructor puts an empty
         // specification in its place.
         set {
            myInputSpecification = value;
         }
      }  // property InputSpecification
      
      [XmlElement("outputSpecification")]
      public DocumentSpecification OutputSpecification {
         get {
            return myOutputSpecification;
         }
         set {
            myOutputSpecification = value;
         }
      }  // property OutputSpecification

   #endregion accessors

   /// <summary>
   /// Calls the parameterless base constructor, not the one with the identifier string, and keeps
   /// the Modify kind and two empty specifications.
   /// </summary>
   public OperationRuleSet_OrganizationRule() {
   } // OperationRuleSet_OrganizationRule

   public OperationRuleSet_OrganizationRule(OrganizationRuleKind aKind, DocumentSpecification aInputSpecification= default(DocumentSpecification), DocumentSpecification aOutputSpecification= default(DocumentSpecification)): base("ecm$OperationRuleSet_OrganizationRule") {
      myKind = aKind;
      // default(DocumentSpecification) is null, so omitted arguments also end up here as fresh
      // empty specifications, and no two rules share one default instance.
      myInputSpecification = aInputSpecification ?? new DocumentSpecification();
      myOutputSpecification = aOutputSpecification ?? new DocumentSpecification();
   } // OperationRuleSet_OrganizationRule

} // OperationRuleSet_OrganizationRule

} // pbl_bizLibEcm_blb.classes.organization

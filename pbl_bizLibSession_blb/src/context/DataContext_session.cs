/*
 * DataContext_session is the "session" business data context. It stores the current visitor and
 * the current request selection as dynamic elements on the wrapped DataContext, and reads them
 * back. Each Add and Get pair uses the same fixed key and entity type name.
 */
using raldelio.business.context;
using raldelio.business.entities;
using raldelio.data;
using raldelio.data.information;
using raldelio.data.context;
using pbl_bizLibSession_blb.classes;
using pbl_bizLibSession_blb.classes.selection;
using raldelio.data.objects;

namespace pbl_bizLibSession_blb.context
{
/// <summary>
/// Business data context : session 
/// </summary> 
   public class DataContext_session :BusinessDataContext
    {
        public DataContext_session (DataContext aDataContext
) : base("session" ,aDataContext)
        {}

        public void AddCurrentVisitor (Visitor aVisitor,InformationPersistenceLevel aInformationPersistenceLevel)
            {
            DataContext.AddDynamicElement ("%CURRENTVISITOR()",BasicBusinessEntity.Visitor.ToString (),aVisitor,aInformationPersistenceLevel);
            }
        public void AddCurrentRequestSelectionObject (UserSelection aVisitorSelectionObject)
            {
            // The request selection is always stored as Temporary, while the visitor's persistence
            // level is chosen by the caller.
            DataContext.AddDynamicElement ("%CURRENTREQUESTSELECTION()",BasicBusinessEntity.VisitorSelection.ToString (),aVisitorSelectionObject,InformationPersistenceLevel.Temporary);
            }
        public Visitor GetCurrentVisitor ()
            {
            // A null element comes back as null, but an element of another type under this key
            // makes the cast throw.
            return  (Visitor )DataContext.GetDynamicElement ("%CURRENTVISITOR()",BasicBusinessEntity.Visitor.ToString ());
            }
        public UserSelection GetCurrentRequestSelectionObject ()
            {
            return (UserSelection)DataContext.GetDynamicElement ("%CURRENTREQUESTSELECTION()",BasicBusinessEntity.VisitorSelection.ToString ());
            }

        }//class
}//namespace

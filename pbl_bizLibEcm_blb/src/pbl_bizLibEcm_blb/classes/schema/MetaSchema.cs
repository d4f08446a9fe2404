/*
 * Edits a tree of meta objects whose root is the schema itself. Each group keeps its children in
 * SubMetaObjects, and each child points back to its group through Group. The create and add
 * methods set both links, and the delete method uses the back link to find the list to remove
 * from. The batch methods apply the single-item methods to each item in turn.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace pbl_bizLibEcm_blb.classes.schema
{
	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2001/dkm.xsd", TypeName = "MetaSchema")]
	[XmlRoot(Namespace = "http://www.w3.org/2001/dkm.xsd", ElementName = "metaSchema", IsNullable = false)]
#pragma warning disable 618
	public partial class MetaSchema : MetaObjectGroup
	{
		public MetaSchema()
			: base("MetaSchema_")
		{
			Kind = MetaObjectKind.Schema;
			Title.SetValue("My schema");
		}

		/// <summary>
		/// Searches depth-first in pre-order from the given object, or from the schema when none is
		/// given, and returns the first match. Ids are compared after ToLower, so "ABC" finds an
		/// object whose Id is "abc". A null id returns null.
		/// </summary>
		public MetaObject GetMetaObjectWithId(string aId, MetaObject aParentMetaObject = null)
		{
			if (aId == null)
			{
				return null;
			}

			if (aParentMetaObject == null)
			{
				aParentMetaObject = this;
			}

			MetaObject result = null;
			if (aParentMetaObject.Id != null && aParentMetaObject.Id.ToLower() == aId.ToLower())
			{
				return aParentMetaObject;
			}

			// A non-group object that did not match ends this branch of the search.
			if (!(aParentMetaObject is MetaObjectGroup))
			{
				return result;
			}

			foreach (MetaObject metaObject in ((MetaObjectGroup)aParentMetaObject).SubMetaObjects)
			{
				result = GetMetaObjectWithId(aId, metaObject);
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		public bool DeleteMetaObject(MetaObject aMetaObject)
		{
			// The schema root and objects with no group are never removed. The result is false if
			// the object is not in its group's list.
			if (aMetaObject == null || aMetaObject is MetaSchema || aMetaObject.Group == null)
			{
				return false;
			}

			return aMetaObject.Group.SubMetaObjects.Remove(aMetaObject);
		}

		public void DeleteMetaObjects(List<MetaObject> someMetaObjects)
		{
			if (someMetaObjects == null)
			{
				return;
			}

			foreach (MetaObject wMetaObject in someMetaObjects)
			{
				DeleteMetaObject(wMetaObject);
			}
		}

		public MetaObject DuplicateMetaObject(MetaObject aMetaObject, MetaObjectGroup aParentMetaObjectGroup = null)
		{
			if (aMetaObject == null || aMetaObject is MetaSchema)
			{
				return null;
			}

			MetaObject result;
			if (aMetaObject is MetaObjectGroup)
			{
				result = ((MetaObjectGroup)aMetaObject).Clone(aParentMetaObjectGroup);
			}
			else
			{
				result = aMetaObject.Clone(aParentMetaObjectGroup);
			}

			// The prefix is added on every copy, so copying "Orders" gives "Copy_Orders", and
			// copying that gives "Copy_Copy_Orders".
			result.Name = "Copy_" + aMetaObject.Name;
			return result;
		}

		/// <summary>
		/// Makes one copy for each target group. A schema argument makes every entry null, because
		/// the single-copy overload returns null for it.
		/// </summary>
		public List<MetaObject> DuplicateMetaObject(MetaObject aMetaObject, List<MetaObjectGroup> someParentMetaObject)
		{
			List<MetaObject> result = new List<MetaObject>();
			if (aMetaObject == null)
			{
				return result;
			}

			foreach (MetaObjectGroup wMetaObjectGroup in someParentMetaObject)
			{
				result.Add(DuplicateMetaObject(aMetaObject, wMetaObjectGroup));
			}

			return result;
		}

		public List<MetaObject> DuplicateMetaObjects(List<MetaObject> someMetaObjects, MetaObjectGroup aParentMetaObjectGroup = null)
		{
			List<MetaObject> result = new List<MetaObject>();
			if (someMetaObjects == null)
			{
				return result;
			}

			foreach (MetaObject wMetaObject in someMetaObjects)
			{
				// Results line up with the input by position. Null or schema items give null
				// entries.
				result.Add(DuplicateMetaObject(wMetaObject, aParentMetaObjectGroup));
			}

			return result;
		}

		public void MoveMetaObjects(List<MetaObject> someMetaObjects, MetaObjectGroup aParentMetaObjectGroup)
		{
			if (someMetaObjects == null)
			{
				return;
			}

			foreach (MetaObject wMetaObject in someMetaObjects)
			{
				// Items are moved one at a time in list order.
				MoveMetaObject(wMetaObject, aParentMetaObjectGroup);
			}
		}

		public MetaObjectGroup CreateMetaObjectGroup(MetaObjectGroup aParentMetaObjectGroup)
		{
			if (aParentMetaObjectGroup == null)
			{
				return null;
			}

			MetaObjectGroup retVal = new MetaObjectGroup("MetaObjectGroup_");
			// The back link is set before the group is added, so the new child is linked both ways
			// when it is returned.
			retVal.Group = aParentMetaObjectGroup;
			aParentMetaObjectGroup.AddSubMetaObject(retVal);
			return retVal;
		}

		public MetaObject CreateMetaObject(MetaObjectGroup aParentMetaObjectGroup)
		{
			if (aParentMetaObjectGroup == null)
			{
				return null;
			}

			MetaObject retVal = new MetaObject();
			retVal.Group = aParentMetaObjectGroup;
			aParentMetaObjectGroup.AddSubMetaObject(retVal);
			return retVal;
		}

		public void AddMetaObject(MetaObjectGroup aParentMetaObjectGroup, MetaObject aMetaObject)
		{
			// A null parent or object makes this call do nothing.
			if (aParentMetaObjectGroup == null || aMetaObject == null)
			{
				return;
			}

			aMetaObject.Group = aParentMetaObjectGroup;
			aParentMetaObjectGroup.AddSubMetaObject(aMetaObject);
		}
	}
#pragma warning restore 618
}

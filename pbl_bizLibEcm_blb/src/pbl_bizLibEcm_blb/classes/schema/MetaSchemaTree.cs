using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using raldelio.business.entities;
using pbl_bizLibBpm_blb.classes.actions;

namespace pbl_bizLibEcm_blb.classes.schema
{
	public partial class MetaSchema
	{
		/// <summary>
		/// Moves aMetaObject under aParentMetaObjectGroup. The schema itself, and a move into the
		/// object itself or one of its descendants, are refused.
		/// </summary>
		public bool MoveMetaObject(MetaObject aMetaObject, MetaObjectGroup aParentMetaObjectGroup)
		{
			if (aMetaObject == null || aMetaObject is MetaSchema || aParentMetaObjectGroup == null
				|| aParentMetaObjectGroup == aMetaObject || aParentMetaObjectGroup.IsDescendantOf(aMetaObject as MetaObjectGroup))
			{
				return false;
			}

			if (aMetaObject.Group != null)
			{
				aMetaObject.Group.SubMetaObjects.Remove(aMetaObject);
			}

			AddMetaObject(aParentMetaObjectGroup, aMetaObject);
			return true;
		}

		/// <summary>
		/// After a load: rebuilds the child collections from the serialized lists, the parent
		/// links, and the business entities and actions from their saved ids.
		/// </summary>
		public void BuildTree(List<BusinessEntity> someBusinessEntities, List<BpmAction> someActions)
		{
			BuildTree(this, someBusinessEntities, someActions);
		}

		private static void BuildTree(MetaObject aMetaObject, List<BusinessEntity> someBusinessEntities, List<BpmAction> someActions)
		{
			if (someBusinessEntities != null && aMetaObject.BusinessEntityId != null)
			{
				BusinessEntity lBusinessEntity = someBusinessEntities.FirstOrDefault(lData => lData != null && lData.Id == aMetaObject.BusinessEntityId);
				if (lBusinessEntity != null)
				{
					aMetaObject.BusinessEntity = lBusinessEntity;
				}
			}

			if (someActions != null && aMetaObject._ActionIds != null)
			{
				aMetaObject.Actions = new ObservableCollection<BpmAction>(aMetaObject._ActionIds
					.Select(lId => someActions.FirstOrDefault(lData => lData != null && lData.Id == lId))
					.Where(lData => lData != null));
			}

			MetaObjectGroup lMetaObjectGroup = aMetaObject as MetaObjectGroup;
			if (lMetaObjectGroup == null)
			{
				return;
			}

			lMetaObjectGroup.SubMetaObjects = new ObservableCollection<MetaObject>(lMetaObjectGroup._SubMetaObjects ?? new List<MetaObject>());
			foreach (MetaObject lSubMetaObject in lMetaObjectGroup.SubMetaObjects)
			{
				lSubMetaObject.Group = lMetaObjectGroup;
				BuildTree(lSubMetaObject, someBusinessEntities, someActions);
			}
		}
	}
}

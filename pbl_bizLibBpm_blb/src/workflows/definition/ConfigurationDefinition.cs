using System;
using System.Collections.Generic;
using raldelio.data.configuration;

namespace pbl_bizLibBpm_blb.classes.workflows.definition
{
	/// <summary>
	/// Represents the configuration statements that a workflow's configurable activity inputs and outputs accept.
	/// </summary>
	[Serializable()]
	public class ConfigurationDefinition
	{
		private List<InformationConfigurationStatement> myInformationConfigurationStatements = new List<InformationConfigurationStatement>();

		public List<InformationConfigurationStatement> InformationConfigurationStatements
		{
			get { return myInformationConfigurationStatements; }
			set { myInformationConfigurationStatements = value; }
		}

		/// <summary>
		/// Gets the statements with the specified target id, kind and group id.
		/// </summary>
		public List<InformationConfigurationStatement> GetConfigurationStatements(string aTargetId, string aTargetKind, string aTargetGroupId)
		{
			return myInformationConfigurationStatements.FindAll(lStatement => lStatement.TargetId == aTargetId && lStatement.TargetKind == aTargetKind && lStatement.TargetGroupId == aTargetGroupId);
		}
	}
}

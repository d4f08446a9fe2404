/*
 * Describes a measurable business quantity by a unit code and a value script. GetValue runs the
 * script through a DataExpression and parses the result as an integer. BusinessLibraryName and
 * UniqueName are marked XmlIgnore, so they are lost on an XML round trip.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using raldelio.system.script;
using raldelio.data.objects;
using raldelio.business.entities;

namespace raldelio.business.metrics
{
	[Serializable()]
	[XmlRoot(ElementName="businessMetrics", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlType(TypeName="BusinessMetrics", Namespace="http://www.w3.org/2001/dkm.xsd")]
	public class BusinessMetrics: BaseObject
	{
		[XmlIgnore]
		public string BusinessLibraryName { get; set; }
		[XmlIgnore]
		public string UniqueName { get; set; }
		[XmlElement("unitCode")]
		public string UnitCode { get; set; }
		[XmlElement("valueScript")]
		public string ValueScript { get; set; }

		public BusinessMetrics()
		{
		}
		
		/// <summary>
		/// Gives an integer only when the script result parses as one. For example, "42" gives 42,
		/// while "4.2", "" or null give null.
		/// </summary>
		public int? GetValue(ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
		{	
			var lValueDataExpression = new DataExpression(ValueScript);
			var lValueExpressionResult = lValueDataExpression.GetValue(DataExpressionKind.Script, aScriptInterpreter, someInterpretationVariables);
			
			int?lValue = null;
							
			int lResultInt = -1;
			if(int.TryParse(lValueExpressionResult, out lResultInt))
			{
   	  		  lValue = lResultInt;
    		}
			
			return lValue;
		}
		
		/// <summary>
		/// Unlike BaseObject.Clone, this copies Id and Name, and assigns Title and Description
		/// directly instead of cloning them. SpecificationLevels goes into a new list, and IsLocked
		/// is not copied, so it stays false.
		/// </summary>
		public BusinessMetrics Clone()
		{
			return new BusinessMetrics(){ 
				BusinessLibraryName = this.BusinessLibraryName, 
				CreationDate = this.CreationDate, 
				Description = this.Description,
				Id = this.Id,
				Visibility = this.Visibility,
				LastModificationDate = this.LastModificationDate,
				Name = this.Name,
				SpecificationLevels = new System.Collections.Generic.List<raldelio.data.information.InformationSpecificationLevel>(this.SpecificationLevels),
				Title = this.Title,
				UnitCode = this.UnitCode,
				UniqueName = this.UniqueName,
				ValueScript = this.ValueScript,
				BasicBusinessEntity = this.BasicBusinessEntity
			};
		}
	}
}

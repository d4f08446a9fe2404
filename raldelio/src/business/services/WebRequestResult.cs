/*
 * Data contract that carries a value and a task log, both as strings, back from a web request.
 * Both default to empty strings rather than null.
 */
using System.Runtime.Serialization;

namespace raldelio.business.services
{
	[DataContract]
	public class WebRequestResult
	{
		[DataMember]
		public string Value {
			get {
				return myValue;
			}
			
			set {
				myValue = value;
			}
		}

		[DataMember]
		public string TaskLog {
			get {
				return myTaskLog;
			}
			
			set {
				myTaskLog = value;
			}
		}

		#region member variables
		private string myValue = "";
		private string myTaskLog = "";
		#endregion member variables
	}
}

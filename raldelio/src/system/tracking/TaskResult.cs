/*
 * Holds one tracked outcome of a task (event, message, error, warning, exception or checkpoint)
 * with its kind, criticality, result code, module name, text attributes and parsed stack frames.
 * The value constructor can take an exception. Its message and full text fill the title and
 * descriptions, and _LoadStackTraceFromString splits its stack trace string into
 * TaskResultStackTrace entries. The data leaves the object in two ways: the attributed properties
 * drive XmlSerializer, and GetTextNode writes a line-per-value text form keyed by colon-separated
 * paths. InitializeLifetimeService keeps remoted instances from expiring.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using raldelio.data.@global;
using raldelio.data.objects;

namespace raldelio.system.tracking
{
	/// <summary>
	/// Container class with all informations about task results
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName="taskResult", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
	[XmlType("TaskResult", Namespace="http://www.w3.org/2001/dkm.xsd")]
	public class TaskResult : System.MarshalByRefObject
	{
		#region Members

		/// <summary>
		/// ID of the object
		/// </summary>
		private string myId = "";

		/// <summary>
		/// DateTime as string of the creation of this instance
		/// </summary>
		private string myDate = "";

		/// <summary>
		/// Container for ShortDescription
		/// </summary>
		private GlobalObjectAttribute myTitle = new GlobalObjectAttribute();

		/// <summary>
		/// Container for Description
		/// </summary>
		private GlobalObjectAttribute myDescription = new GlobalObjectAttribute();

		/// <summary>
		/// Container for LongDescription
		/// </summary>
		private GlobalObjectAttribute myLongDescription = new GlobalObjectAttribute();

		/// <summary>
		/// Container for DetailedInformations
		/// </summary>
		private BasicObjectDetail myDetail = new BasicObjectDetail();

		/// <summary>
		/// Kind of task result
		/// </summary>
		private TaskResultKind myKind;

		/// <summary>
		/// Criticality of task result
		/// </summary>
		private TaskResultCriticality myCriticality;

		/// <summary>
		/// Task result code
		/// </summary>
		private string myResultCode = "";

		/// <summary>
		/// Application module name
		/// </summary>
		private string myApplicationModuleName = "";

		/// <summary>
		/// Stack traces
		/// </summary>
		private List<TaskResultStackTrace> myStackTraces = new List<TaskResultStackTrace>();

		#endregion

		#region Constructors

		/// <summary>
		/// Kind and criticality keep their defaults, Event and None, because those are the first
		/// enum members.
		/// </summary>
		public TaskResult()
		{
			// The id comes from BaseObject.NewGuid, and the date is local time in the format
			// yyyy-MM-dd HH:mm:ss.fff.
			myId = BaseObject.NewGuid();
			myDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}

		/// <summary>
		/// Initialize new instance with values
		/// </summary>
		public TaskResult(string aID, TaskResultKind aKind, TaskResultCriticality aCriticality, Exception aException, string aApplicationModuleName, string aResultCode)
		{
			// Here the caller supplies the id, unlike in the parameterless constructor, but the
			// date is still stamped at construction.
			myId = aID;
			myKind = aKind;
			myCriticality = aCriticality;
			myDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
			myApplicationModuleName = aApplicationModuleName;
			myResultCode = aResultCode;

			// Without an exception, the stack list stays empty and the three text attributes keep
			// their empty defaults. With one, the title gets only the message, while description
			// and long description both get Exception.ToString, which includes type, message,
			// inner exceptions and stack trace.
			if (aException != null)
			{
				// StackTrace is null for an exception that was never thrown, and the parser then
				// returns an empty list.
				myStackTraces = _LoadStackTraceFromString(aException.StackTrace);

				myTitle.SetValue(aException.Message);
				myDescription = new GlobalObjectAttribute(aException.ToString());
				myLongDescription = new GlobalObjectAttribute(aException.ToString());
			}
		}

		#endregion

		#region Destructors

		/// <summary>
		/// Returning null gives a remoted instance an infinite lease, so .NET Remoting never
		/// disconnects it because a lease expired.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Analyze the StackTrace string and fill structs
		/// </summary>
		private List<TaskResultStackTrace> _LoadStackTraceFromString(string stackTrace)
		{
			// Always returns a list, even an empty one for a null trace, so the constructor can
			// assign it without checks.
			List<TaskResultStackTrace> lst = new List<TaskResultStackTrace>();
			if (stackTrace == null)
			{
				return lst;
			}
			// .NET writes each frame on its own indented line. Splitting on CRLF plus one space
			// leaves every element beginning with the rest of that indentation, and a trace
			// without CRLF yields one element.
			string[] stackTraceLines = stackTrace.Split(new string[] { "\r\n " }, StringSplitOptions.None);
			foreach(string stackTraceLine in stackTraceLines)
			{
				TaskResultStackTrace stackTraceItem = new TaskResultStackTrace();

				string trace = stackTraceLine;
				string fullClassName = "";
				if (trace.IndexOf(" ") > -1)
				{
					trace = trace.Substring(trace.IndexOf("  ") + "  ".Length + 1);
				}

				if (trace.IndexOf(" ") > -1)
				{
					trace = trace.Substring(trace.IndexOf(" ") + " ".Length);
				}

				if (trace.IndexOf("(") > -1)
				{
					// The text before the parenthesis is the qualified method, A.B.C in the
					// example.
					fullClassName = trace.Substring(0, trace.IndexOf("(")).Trim();
				}

				// The last dot separates type from method, so A.B.C gives FullClassName A.B and
				// MethodName C. Without a dot, both fields stay null.
				if (fullClassName.LastIndexOf(".") > -1)
				{
					stackTraceItem.FullClassName = fullClassName.Substring(0, fullClassName.LastIndexOf("."));
					stackTraceItem.MethodName = fullClassName.Substring(fullClassName.LastIndexOf(".") + 1);
				}

				if (trace.IndexOf("(") > -1)
				{
					trace = trace.Substring(trace.IndexOf("(") + "(".Length);
				}

				if (trace.IndexOf(")") > -1)
 				{
					stackTraceItem.MethodParams = trace.Substring(0, trace.IndexOf(")")).Trim();
					trace = trace.Substring(trace.IndexOf(")") + ")".Length);
				}

				if (trace.IndexOf(" ") > -1)
				{
					trace = trace.Substring(trace.IndexOf(" ") + " ".Length);
				}

				if (trace.IndexOf(" ") > -1)
				{
					trace = trace.Substring(trace.IndexOf(" ") + " ".Length);
				}

				// Cutting at the last colon keeps the drive colon, so FilePath becomes C:\p\f.cs.
				if (trace.LastIndexOf(":") > -1)
				{
					stackTraceItem.FilePath = trace.Substring(0, trace.LastIndexOf(":"));
				}

				// LineNumber is everything after the first remaining space, kept as the string 42.
				if (trace.IndexOf(" ") > -1)
				{
					stackTraceItem.LineNumber = trace.Substring(trace.IndexOf(" ") + " ".Length);
				}

				lst.Add(stackTraceItem);
			}
			return lst;
		}

		/// <summary>
		/// Get Textnode for TaskResult for SystemKernel
		/// </summary>
		public string GetTextNode(string aNodeName, string aIndent)
		{
			// The output is plain text, not XML: one line per value, each keyed by a
			// colon-separated path built on aNodeName, with nested values indented by extra tabs.
			string XmlString = "";

			// The kind picks the collection and item segments appended to the node name. Event,
			// and any value outside the enum, lands under events.
			switch (myKind)
			{
				case TaskResultKind.Message:
					aNodeName += ":messages:message";
					break;
				case TaskResultKind.Error:
					aNodeName += ":errors:error";
					break;
				case TaskResultKind.Warning:
					aNodeName += ":warnings:warning";
					break;
				case TaskResultKind.Exception:
					aNodeName += ":exceptions:exception";
					break;
				case TaskResultKind.Checkpoint:
					aNodeName += ":checkpoints:checkpoint";
					break;
				case TaskResultKind.Event:
				default:
					aNodeName += ":events:event";
					break;
			}

			// Example: for node 'task', an empty indent and kind Error, the output starts with the
			// line 'task:errors:error', followed by tab-indented lines such as
			// task:errors:error:id="...".
			XmlString += aIndent + aNodeName + "\n";

			if (myId != "")
			{
				XmlString += "\t" + aIndent + aNodeName + ":id=\"" + myId + "\"\n";
			}

			if (myDate != "")
			{
				XmlString += "\t" + aIndent + aNodeName + ":date=\"" + myDate + "\"\n";
			}

			// Title and descriptions delegate to GlobalObjectAttribute.GetTextNode one tab deeper,
			// and one more tab is prepended to the text each returns. Detail gets the deeper
			// indent but no extra prefix.
			if (myTitle != null || myDescription != null || myLongDescription != null || myDetail.Attributes.Count > 0)
			{
				if (myTitle != null)
				{
					XmlString += "\t" + myTitle.GetTextNode(aNodeName + ":properties:title", "\t" + aIndent);
				}

				if (myDescription != null)
				{
					XmlString += "\t" + myDescription.GetTextNode(aNodeName + ":properties:description", "\t" + aIndent);
				}

				if (myLongDescription != null)
				{
					XmlString += "\t" + myLongDescription.GetTextNode(aNodeName + ":properties:longDescription", "\t" + aIndent);
				}

				if (myDetail.Attributes.Count > 0)
				{
					XmlString += myDetail.GetTextNode(aNodeName + ":properties:detail", "\t" + aIndent);
				}
			}

			if (myApplicationModuleName != "")
			{
				XmlString += "\t" + aIndent + aNodeName + ":applicationModuleName=\"" + myApplicationModuleName + "\"\n";
			}

			// Kind is always written by enum name. Criticality appears only when it is not None,
			// and the other scalars only when non-empty.
			XmlString += "\t" + aIndent + aNodeName + ":kind=\"" + myKind.ToString() + "\"\n"; 

			if (myCriticality != TaskResultCriticality.None)
			{
				XmlString += "\t" + aIndent + aNodeName + ":criticality=\"" + myCriticality + "\"\n"; 
			}

			if (myResultCode != "")
			{
				XmlString += "\t" + aIndent + aNodeName + ":resultCode=\"" + myResultCode + "\"\n";
			}

			// Each frame gets a header line under stack.traces:stack.trace, followed by its
			// non-empty fields indented two tabs.
			foreach (TaskResultStackTrace resultStackTrace in myStackTraces)
			{
				XmlString += "\t" + aIndent + aNodeName + ":stack.traces:stack.trace\n";

				if (resultStackTrace.FullClassName != null && resultStackTrace.FullClassName != "")
				{
					XmlString += aIndent + "\t\t" + aNodeName + ":stack.traces:stack.trace:fullClassName=\"" + resultStackTrace.FullClassName + "\"\n";
				}

				if (resultStackTrace.MethodName != null && resultStackTrace.MethodName != "")
				{
					XmlString += aIndent + "\t\t" + aNodeName + ":stack.traces:stack.trace:methodName=\"" + resultStackTrace.MethodName + "\"\n";
				}

				if (resultStackTrace.MethodParams != null && resultStackTrace.MethodParams != "")
				{
					XmlString += aIndent + "\t\t" + aNodeName + ":stack.traces:stack.trace:methodParams=\"" + resultStackTrace.MethodParams + "\"\n";
				}

				if (resultStackTrace.FilePath != null && resultStackTrace.FilePath != "")
				{
					XmlString += aIndent + "\t\t" + aNodeName + ":stack.traces:stack.trace:filePath=\"" + resultStackTrace.FilePath + "\"\n";
				}

				if (resultStackTrace.LineNumber != null && resultStackTrace.LineNumber != "")
				{
					XmlString += aIndent + "\t\t" + aNodeName + ":stack.traces:stack.trace:lineNumber=\"" + resultStackTrace.LineNumber + "\"\n";
				}
			}

			return XmlString;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Covers the myId
		/// </summary>
		[XmlAttribute("id")]
		public string Id
		{
			// Id and Kind serialize as XML attributes, while the other properties become child
			// elements.
			get
			{
				return myId;
			}
			set
			{
				myId = value;
			}
		}

		/// <summary>
		/// Covers the myDate
		/// </summary>
		[XmlElement("date")]
		public string Date
		{
			// The date is kept as the formatted string, so serialization round-trips it unchanged.
			get
			{
				return myDate;
			}
			set
			{
				myDate = value;
			}
		}

		/// <summary>
		/// Covers the myTitle
		/// </summary>
		[XmlElement("title")]
		public GlobalObjectAttribute Title
		{
			get
			{
				return myTitle;
			}
			set
			{
				myTitle = value;
			}
		}

		/// <summary>
		/// Covers the myDescription
		/// </summary>
		[XmlElement("description")]
		public GlobalObjectAttribute Description
		{
			get
			{
				return myDescription;
			}
			set
			{
				myDescription = value;
			}
		}

		/// <summary>
		/// Covers the myLongDescription
		/// </summary>
		[XmlElement("longDescription")]
		public GlobalObjectAttribute LongDescription
		{
			get
			{
				return myLongDescription;
			}
			set
			{
				myLongDescription = value;
			}
		}

		/// <summary>
		/// Covers the myDetail
		/// </summary>
		[XmlElement("detail")]
		public BasicObjectDetail Detail
		{
			get
			{
				return myDetail;
			}
			set
			{
				myDetail = value;
			}
		}

		/// <summary>
		/// Covers the myKind
		/// </summary>
		[XmlAttribute("kind")]
		public TaskResultKind Kind
		{
			get
			{
				return myKind;
			}
			set
			{
				myKind = value;
			}
		}

		/// <summary>
		/// Covers the myCriticality
		/// </summary>
		[XmlElement("criticality")]
		public TaskResultCriticality Criticality
		{
			get
			{
				return myCriticality;
			}
			set
			{
				myCriticality = value;
			}
		}

		/// <summary>
		/// Covers the myResultCode
		/// </summary>
		[XmlElement("resultCode")]
		public string ResultCode
		{
			get
			{
				return myResultCode;
			}
			set
			{
				myResultCode = value;
			}
		}

		/// <summary>
		/// Covers the myApplicationModuleName
		/// </summary>
		[XmlElement("applicationModuleName")]
		public string ApplicationModuleName
		{
			get
			{
				return myApplicationModuleName;
			}
			set
			{
				myApplicationModuleName = value;
			}
		}

		/// <summary>
		/// Covers the myStackTraces
		/// </summary>
		[XmlArray("stack.traces")]
		[XmlArrayItem("stack.trace")]
		public List<TaskResultStackTrace> StackTraces
		{
			// This serializes as a stack.traces element wrapping one stack.trace element per
			// frame. The setter replaces the list that GetTextNode iterates.
			get
			{
				return myStackTraces; 
			}
			set 
			{
				myStackTraces = value; 
			}
		}

		#endregion

		#region Enums and Structs

		/// <summary>
		/// Represents the kind of task result
		/// </summary>
		[Serializable]
		[XmlType("TaskResultKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
		public enum TaskResultKind 
		{ 
			/// <summary>
			/// Task result is an event
			/// </summary>
			Event,

			/// <summary>
			/// Task result is a message
			/// </summary>
			Message,

			/// <summary>
			/// Task result is an error
			/// </summary>
			Error,

			/// <summary>
			/// Task result is a warning
			/// </summary>
			Warning,

			/// <summary>
			/// Task result is an exception
			/// </summary>
			Exception,

			/// <summary>
			/// Task result is a checkpoint in term of conformity
			/// </summary>
			Checkpoint
		};

		/// <summary>
		/// Represents the criticality of task result
		/// </summary>
		[Serializable]
		[XmlType("TaskResultCriticality", Namespace = "http://www.w3.org/2001/dkm.xsd")]
		public enum TaskResultCriticality 
		{ 
			/// <summary>
			/// None is the default criticality, and GetTextNode leaves the criticality line out for
			/// it.
			/// </summary>
			None, 
			
			Low,

			Medium, 
            
			High,

			VeryHigh
		};

		/// <summary>
		/// Represents one call to the stack trace
		/// </summary>
		[Serializable]
		[XmlType("TaskResultStackTrace", Namespace = "http://www.w3.org/2001/dkm.xsd")]
		public struct TaskResultStackTrace
		{
			/// <summary>
			/// Each field stays null when the parser finds no matching part, and GetTextNode skips
			/// null or empty fields.
			/// </summary>
			[XmlElement("fullClassName")]
			public string FullClassName;

			[XmlElement("methodName")]
			public string MethodName;

			[XmlElement("methodParams")]
			public string MethodParams;

			[XmlElement("filePath")]
			public string FilePath;

			[XmlElement("lineNumber")]
			public string LineNumber;					
		};

		#endregion
	}
}

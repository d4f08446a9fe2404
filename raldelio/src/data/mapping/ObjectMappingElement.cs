using raldelio.system.script;
using System;
using System.Collections;
using System.Xml.Serialization;

namespace raldelio.data.mapping
{
	/// <summary>
	/// Class describing the mapping between to elements.
	/// To execute this mapping, the input expression must be evaluated first. The result is then evaluated into the output expression.
    /// But the nature of those expression rather defines an algorythmical process rather than an input/output transformation.
    /// Example, 
    /// input and output evaluation may result in adding an element to a collection for instance.
    /// 
	/// </summary>
	[Serializable]
    [XmlType("ObjectMappingElement", Namespace="http://www.w3.org/2001/dkm.xsd")]
    [XmlRoot(ElementName="objectMappingElement", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable=false)]
	public class ObjectMappingElement
	{
        private DataExpression myInput;

        [XmlElement("input")]
        public DataExpression Input
        {
            get
            {
                return this.myInput;
            }
            set
            {
                this.myInput = value;
            }
        }
        
        private DataExpression myOutput;
        
        [XmlElement("output")]
        public DataExpression Output
        {
            get
            {
                return this.myOutput;
            }
            set
            {
                this.myOutput = value;
            }
        }

        public ObjectMappingElement() { }

        public ObjectMappingElement(DataExpression aInput, DataExpression aOutput)
        {
            this.Input = aInput;
            this.Output = aOutput;
        }

        public string GetInput(ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
        {
            if (this.myInput != null)
            {
                return this.myInput.GetValue(DataExpressionKind.Literal, aScriptInterpreter, someInterpretationVariables);
            }
            return "";
        }

        public string GetOutput(ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
        {
            if (this.myOutput != null)
            {
                return this.myOutput.GetValue(DataExpressionKind.Literal, aScriptInterpreter, someInterpretationVariables);
            }
            return "";
        }
	}
}

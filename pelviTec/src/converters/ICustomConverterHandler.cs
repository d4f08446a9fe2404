using System;
using System.Windows.Data;

namespace pelviTec.converters
{
    /// <summary>
    /// Builds the binding of a grid column from its BoundDataField text:
    /// "Path[, ExtractorClass=Namespace.ConverterClass][, ExtractorParameter=value]". The class
    /// (an IValueConverter of this assembly or named with its assembly) converts the bound value,
    /// and the parameter is handed to it as ConverterParameter.
    /// </summary>
    public static class ICustomConverterHandler
    {
        public static Binding BuildBindingFromString(string aBindingString)
        {
            string lPath, lExtractorClass, lExtractorParameter;
            ParseBindingString(aBindingString, out lPath, out lExtractorClass, out lExtractorParameter);

            Binding lBinding = new Binding(lPath);

            if (lExtractorClass != null)
            {
                Type lType = typeof(ICustomConverterHandler).Assembly.GetType(lExtractorClass) ?? Type.GetType(lExtractorClass);
                if (lType != null)
                {
                    lBinding.Converter = (IValueConverter)Activator.CreateInstance(lType);
                    lBinding.ConverterParameter = lExtractorParameter;
                }
            }

            return lBinding;
        }

        /// <summary>
        /// Splits the text at its commas: the first part is the path, the others are
        /// "Name=value" pairs (ExtractorClass, ExtractorParameter; others are ignored). Parts are
        /// trimmed; a missing pair gives null.
        /// </summary>
        public static void ParseBindingString(string aBindingString, out string aPath, out string aExtractorClass, out string aExtractorParameter)
        {
            string[] lParts = aBindingString.Split(',');

            aPath = lParts[0].Trim();
            aExtractorClass = null;
            aExtractorParameter = null;

            for (int i = 1; i < lParts.Length; i++)
            {
                int lEqualIndex = lParts[i].IndexOf('=');
                if (lEqualIndex < 0)
                    continue;

                string lName = lParts[i].Substring(0, lEqualIndex).Trim();
                string lValue = lParts[i].Substring(lEqualIndex + 1).Trim();

                if (lName == "ExtractorClass")
                    aExtractorClass = lValue;
                else if (lName == "ExtractorParameter")
                    aExtractorParameter = lValue;
            }
        }
    }
}

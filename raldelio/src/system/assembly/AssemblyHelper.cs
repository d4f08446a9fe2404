/*
 * Splits an assembly-qualified class name into a class name and an assembly name.
 */
using System;

namespace raldelio.system.assembly
{
    public static class AssemblyHelper
    {
        #region Help Structures
       
        [Serializable]
        public struct ClassReference
        {
            public string AssemblyName;
            public string ClassName;
        }
        
        #endregion 

        #region Public Methods

        /// <summary>
        /// Splits at the last comma: the text before it is the class name, and the text after it,
        /// not trimmed, is the assembly name. "Shop.Model.Item, Shop.Model" gives "Shop.Model.Item"
        /// and " Shop.Model". Without a comma, the whole string is the class name and the text
        /// before the first dot is the assembly name, so "Shop.Model.Item" gives assembly "Shop".
        /// With neither a comma nor a dot, the assembly name is empty. A null input returns a
        /// struct whose fields are both null.
        /// </summary>
        public static ClassReference GetClassReference ( string aCompleteClassName )
        {
            if ( aCompleteClassName == null )
                return new ClassReference ();
            
            ClassReference oClassReference;

            string oClassName = aCompleteClassName;
            
            if ( aCompleteClassName.Contains ( "," ) )
                oClassName = aCompleteClassName.Substring( 0, aCompleteClassName.LastIndexOf ( "," ) );

            string oAssemblyName = string.Empty;
            
            if ( aCompleteClassName.Contains ( "," ) )
                oAssemblyName = aCompleteClassName.Substring ( aCompleteClassName.LastIndexOf ( "," ) + 1 );
            else if ( aCompleteClassName.Contains ( "." ) )
                oAssemblyName = aCompleteClassName.Substring ( 0, aCompleteClassName.IndexOf ( "." ) );
            
            oClassReference = new ClassReference
            {
                    ClassName = oClassName,
                    AssemblyName = oAssemblyName
            };
            
            return oClassReference;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace raldelio.data.information
{
    /// <summary>
    /// Provide static methods that extend some methods of the container.
    /// </summary>
    public static class InformationSpecificationLevelExtention
    {
        /// <summary>
        /// Indicates if the given level is inside the list.
        /// </summary>
        /// <param name="someInformationSpecificationLevels">The information specification levels that are inside the list.</param>
        /// <param name="aInformationSpecificationLevel">The information specification level that needed.</param>
        public static bool Has(this List<InformationSpecificationLevel> someInformationSpecificationLevels, InformationSpecificationLevel aInformationSpecificationLevel)
        {
            // The default level never matches, even when the list holds All; any other
            // level matches whenever All is present. A null list throws, because
            // Contains is called on it.
            return aInformationSpecificationLevel != default(InformationSpecificationLevel) && (someInformationSpecificationLevels.Contains(InformationSpecificationLevel.All) || someInformationSpecificationLevels.Contains(aInformationSpecificationLevel));
        }
    }
}

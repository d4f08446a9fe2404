/*
 * Orders estimated table row references in ascending order of their Mark value, for any sort that
 * takes an IComparer of that type.
 */
using garbeRen.classes.crossReferences.results;
using System.Collections.Generic;

namespace quasaRen.controls.documents
{
    public class ListViewCustomSort : IComparer<TableRowReference_Estimated>
    {
        public int Compare(TableRowReference_Estimated aTableRowReference_Estimated1, TableRowReference_Estimated aTableRowReference_Estimated2)
        {
            // Lower Mark sorts first, so Mark 3 against Mark 5 returns -1. Neither argument may be
            // null, because Mark is read from both.
            if (aTableRowReference_Estimated1.Mark > aTableRowReference_Estimated2.Mark)
            {
                return 1;
            }
            else if (aTableRowReference_Estimated1.Mark < aTableRowReference_Estimated2.Mark)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}

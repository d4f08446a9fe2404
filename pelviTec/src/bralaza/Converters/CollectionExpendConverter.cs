/*
 * Decides whether a folder in a bound tree should be expanded. The result is true when the current
 * folder, the first bound value, is the selected folder, the second value, or one of the selected
 * folder's direct SubFolders. It is also true when the current folder is an ancestor of the
 * selected one, so the whole path down to the selection stays open. A null in either value gives
 * false.
 */
using System;
using System.Linq;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.documents;

namespace bralaza.Converters
{
    public class CollectionExpendConverter : IMultiValueConverter
    {
        public CollectionExpendConverter()
        {
        
        
        }
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DocumentFolder CurrentItem = (DocumentFolder)values[0];
            DocumentFolder SelectedItem = (DocumentFolder)values[1];

            if (SelectedItem == null || CurrentItem == null)
                return false;
            if (CurrentItem == SelectedItem || SelectedItem.SubFolders.Contains(CurrentItem))
                return true;
            return IsParent(CurrentItem , SelectedItem );
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Walks up from SelectedItem's parent to the root, comparing each ancestor with
        /// CurrentItem. For example, in Root &gt; A &gt; B with B selected and Root current, A
        /// fails, then Root matches and true is returned. The parameter is reused as the walking
        /// cursor.
        /// </summary>
        private bool IsParent(DocumentFolder CurrentItem, DocumentFolder SelectedItem)
        {
            bool MemberExit = false ;
            while (SelectedItem.Parent != null)
            {
                if (CurrentItem == SelectedItem.Parent)
                {
                    MemberExit = true;
                    break;
                }
                SelectedItem = SelectedItem.Parent;
            }
            return MemberExit;
        }
    }
}

using System.Collections.Generic;

namespace pelviTec.controls.smart.smartListView.providers {
   /// <summary>
   /// Source of the items that an AsyncVirtualizingCollection reads page by page.
   /// </summary>
   public interface Provider_Items<T> {
      /// <summary>Number of items the collection shows.</summary>
      int FetchCount();

      /// <summary>Up to aCount items from aStartIndex on.</summary>
      IList<T> FetchRange( int aStartIndex, int aCount );
   }
}

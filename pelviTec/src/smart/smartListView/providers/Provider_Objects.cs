using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using pelviTec.controls.smart.smartListView.providers;

namespace pelviTec.controls.smart.smartListView.providers {
   /// <summary>
   /// Provides an abstracted indexed based provider for object's that need to be displayed by the control in index based slots
   /// Currently support fetching from: arrays, indexed and keyed collections
   /// </summary>
   /// <param name="aListObject">the indexed object that can be enumerated</param>
   /// <param name="aCount">number of items preconfigured to expect</param>
   /// <param name="aFetchDelay">The delay we should wait whilst fetching</param>
   public class Provider_Objects : Provider_Items<Object> {

      #region class level members

      private readonly int _mCount;

      private readonly int _mFetchDelay;

      private Object _mListObject = null;

      #endregion

      #region constructors

      public Provider_Objects( Object aListObject, int aCount, int aFetchDelay ) {
         _mListObject = aListObject;
         _mCount = aCount;
         _mFetchDelay = aFetchDelay;
      }

      #endregion

      #region class public methods

      /// <summary>
      /// returns the number of items in the provider (useful in paged provider for example up to a capped fetch count)
      /// </summary>
      /// <returns>Number of items/count</returns>
      public int FetchCount() {

         // Sleeps for the configured delay in milliseconds on the calling thread before answering;
         // 0 only yields the time slice, and -1 blocks indefinitely.
         Thread.Sleep( _mFetchDelay );

         // Returns the preset count, not the size of the wrapped collection, so a caller can be
         // told of more items than FetchRange can return.
         return _mCount;
      }

      /// <summary>
      /// get a list of contiguous items starting at an index and number sought
      /// </summary>
      /// <param name="aStartIndex">the starting index for which your provider should begin fetching at</param>
      /// <param name="aCount">the number of items sought from the provider at the starting index</param>
      /// <returns>a list of object found in provider matching the start index and count provided to you</returns>
      public IList<Object> FetchRange( int aStartIndex, int aCount ) {

         Thread.Sleep( _mFetchDelay );

         // Real size of the wrapped object; a null or unrecognised object gives 0, so FetchRange
         // returns an empty list.
         var count = new Func<int>( () => {

            var ulCount = default( Int32 );

            // The switch value only selects a case when one of the type guards holds, and guards
            // are tried top to bottom.
            switch( _mListObject != null ) {

               // list
               case var _ when _mListObject is IList: {
                  ulCount = ( (IList)_mListObject ).Count;
               }
               break;

               // dict
               case var _ when _mListObject is IDictionary: {
                  ulCount = ( (IDictionary)_mListObject ).Count;
               }
               break;

               // array
               case var _ when _mListObject is Array: {
                  ulCount = ( (Array)_mListObject ).Length;
               }
               break;

               // IEnumerable
               case var _ when _mListObject is System.Data.InternalDataCollectionBase: {
                  ulCount = ( (System.Data.InternalDataCollectionBase)_mListObject ).Count;
               }
               break;
            } /* end switch */

            return ulCount;
         } ).Invoke();

         var _yields = new List<Object>();

         // Only the start is clamped; aCount is not reduced, so start -5 with count 10 reads
         // indices 0 to 9.
         aStartIndex = aStartIndex < 0 ? 0 : aStartIndex;

         // Caps the end at the real size: 25 items, start 20, count 10 gives end 25, so five
         // items. An end at or before the start returns an empty list.
         var _endPos = ( aStartIndex + aCount ) > count ? count : aStartIndex + aCount;

         switch( _mListObject != null ) {

            // list
            case var _ when _mListObject is IList: {
               var _list = (IList)_mListObject;
               for( var idx = aStartIndex; idx < _endPos; idx++ ) {
                  _yields.Add( _list[idx] );
               }
            }
            break;

            // dict
            case var _ when _mListObject is IDictionary: {
               var _list = (IDictionary)_mListObject;
               foreach( var _value in _list.Values.Cast<Object>().Skip( aStartIndex ).Take( _endPos - aStartIndex ) ) {
                  _yields.Add( _value );
               }
            }
            break;

            // array
            case var _ when _mListObject is Array: {
               var _list = (Array)_mListObject;
               for( var idx = aStartIndex; idx < _endPos; idx++ ) {
                  _yields.Add( _list.GetValue( idx ) );
               }
            }
            break;

            // IEnumerable
            case var _ when _mListObject is System.Data.DataRowCollection: {
               var _list = (System.Data.DataRowCollection)_mListObject;
               for( var idx = aStartIndex; idx < _endPos; idx++ ) {
                  _yields.Add( _list[idx] );
               }
            }
            break;
         } /* end switch */

         return _yields;
      }

      #endregion
   }
}

/*
 * Gives list controls a paged view over a Provider_Items source. The indexer maps an item index to
 * a page, and RequestPage queues any missing page on the thread pool. Each worker posts its result
 * back through the captured context, where the page tables are filled and a Reset makes bound
 * controls read again. The indexer, those callbacks and CleanUpPages share the page tables, and
 * every access to them holds _mLock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace pelviTec.controls.smart.smartListView.providers {
   /// <summary>
   /// List that reads its items from a provider in pages of aPageSize, on a worker thread, and
   /// keeps a page for aPageTimeout milliseconds after its last use. The count and each page are
   /// fetched on first use; until they arrive the count is 0 and the items are default(T), and a
   /// Reset notice is raised (on the creating thread's context) once they are in.
   /// </summary>
   public class AsyncVirtualizingCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged {

      private readonly Provider_Items<T> _mProvider;
      private readonly int _mPageSize;
      private readonly long _mPageTimeout;
      private readonly SynchronizationContext _mSynchronizationContext;
      private readonly object _mLock = new object();

      /// <summary>
      /// Loaded pages by page index; page n starts at item n * _mPageSize.
      /// </summary>
      private readonly Dictionary<int, IList<T>> _mPages = new Dictionary<int, IList<T>>();
      /// <summary>
      /// Last read time of each loaded page, checked by CleanUpPages.
      /// </summary>
      private readonly Dictionary<int, DateTime> _mPageTouchTimes = new Dictionary<int, DateTime>();
      /// <summary>
      /// Pages whose fetch is queued but not yet back, so another read of the same page queues
      /// nothing more.
      /// </summary>
      private readonly HashSet<int> _mRequestedPages = new HashSet<int>();

      /// <summary>
      /// -1 means the count was never asked for.
      /// </summary>
      private int _mCount = -1;
      private bool _mIsLoading;

      public event NotifyCollectionChangedEventHandler CollectionChanged;
      public event PropertyChangedEventHandler PropertyChanged;

      public AsyncVirtualizingCollection( Provider_Items<T> aProvider, int aPageSize, int aPageTimeout ) {
         _mProvider = aProvider;
         _mPageSize = aPageSize;
         _mPageTimeout = aPageTimeout;
         // Without a current context the base SynchronizationContext is used, whose Post runs on
         // the thread pool, so the notices then arrive off the UI thread.
         _mSynchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();
      }

      public Provider_Items<T> Provider { get { return _mProvider; } }

      public bool IsLoading {
         get { return _mIsLoading; }
         private set {
            if( _mIsLoading == value ) return;
            _mIsLoading = value;
            FirePropertyChanged( "IsLoading" );
         }
      }

      public int Count {
         get {
            // Setting 0 before queuing makes reads that come before the answer return 0 without
            // queuing another fetch.
            if( _mCount == -1 ) {
               _mCount = 0;
               IsLoading = true;
               ThreadPool.QueueUserWorkItem( aState => {
                  int lCount = _mProvider.FetchCount();
                  _mSynchronizationContext.Post( aCount => {
                     _mCount = (int)aCount;
                     IsLoading = false;
                     FirePropertyChanged( "Count" );
                     FireCollectionReset();
                  }, lCount );
               } );
            }
            return _mCount;
         }
      }

      public T this[int index] {
         get {
            // With a page size of 100, index 260 gives page 2, offset 60; since 60 > 50 and, with
            // a count of 1000, 2 < 10, page 3 is also requested. Index 230 (offset 30) requests
            // page 1, and an offset of exactly 50 requests no neighbour.
            int lPageIndex = index / _mPageSize;
            int lPageOffset = index % _mPageSize;

            RequestPage( lPageIndex );

            // the neighbouring page is read ahead when the index is in the second half of a page
            if( lPageOffset > _mPageSize / 2 && lPageIndex < Count / _mPageSize )
               RequestPage( lPageIndex + 1 );
            else if( lPageOffset < _mPageSize / 2 && lPageIndex > 0 )
               RequestPage( lPageIndex - 1 );

            // Runs on every read, so pages expire only while items are being read.
            CleanUpPages();

            lock( _mLock ) {
               IList<T> lPage;
               // The last page may be shorter than the page size, so the offset is checked; a
               // missing or short page gives default(T) until the Reset prompts a new read.
               if( _mPages.TryGetValue( lPageIndex, out lPage ) && lPageOffset < lPage.Count )
                  return lPage[lPageOffset];
            }
            return default( T );
         }
         set { throw new NotSupportedException(); }
      }

      object IList.this[int index] {
         get { return this[index]; }
         set { throw new NotSupportedException(); }
      }

      private void RequestPage( int aPageIndex ) {
         lock( _mLock ) {
            // A loaded page is only marked as used, not fetched again.
            if( _mPages.ContainsKey( aPageIndex ) ) {
               _mPageTouchTimes[aPageIndex] = DateTime.Now;
               return;
            }
            if( !_mRequestedPages.Add( aPageIndex ) )
               return;
         }

         // The lock is released before queuing, so the posted callback can take it.
         IsLoading = true;
         ThreadPool.QueueUserWorkItem( aState => {
            IList<T> lPage = _mProvider.FetchRange( aPageIndex * _mPageSize, _mPageSize );
            _mSynchronizationContext.Post( aPage => {
               lock( _mLock ) {
                  _mPages[aPageIndex] = (IList<T>)aPage;
                  _mPageTouchTimes[aPageIndex] = DateTime.Now;
                  _mRequestedPages.Remove( aPageIndex );
               }
               IsLoading = false;
               FireCollectionReset();
            }, lPage );
         } );
      }

      private void CleanUpPages() {
         lock( _mLock ) {
            // Keys are copied first because removing entries while enumerating the dictionary
            // would throw. With a timeout of 5000, a page last read 6 seconds ago is dropped and
            // fetched again on its next read.
            foreach( int lPageIndex in new List<int>( _mPageTouchTimes.Keys ) ) {
               // page 0 is kept: bound controls read it again and again
               if( lPageIndex != 0 && ( DateTime.Now - _mPageTouchTimes[lPageIndex] ).TotalMilliseconds > _mPageTimeout ) {
                  _mPages.Remove( lPageIndex );
                  _mPageTouchTimes.Remove( lPageIndex );
               }
            }
         }
      }

      private void FireCollectionReset() {
         CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
      }

      private void FirePropertyChanged( string aPropertyName ) {
         PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( aPropertyName ) );
      }

      public IEnumerator<T> GetEnumerator() {
         // Count is read on every pass, so before the count arrives the first enumeration yields
         // nothing; each item read may queue page fetches.
         for( int i = 0; i < Count; i++ )
            yield return this[i];
      }

      IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

      // Read-only list: items are only read through the provider.
      public bool IsReadOnly { get { return true; } }
      public bool IsFixedSize { get { return false; } }
      public object SyncRoot { get { return this; } }
      public bool IsSynchronized { get { return false; } }
      /// <summary>
      /// No search is done over the pages: Contains always gives false and IndexOf always gives -1.
      /// </summary>
      public bool Contains( T item ) { return false; }
      public bool Contains( object value ) { return false; }
      public int IndexOf( T item ) { return -1; }
      public int IndexOf( object value ) { return -1; }
      public void Add( T item ) { throw new NotSupportedException(); }
      int IList.Add( object value ) { throw new NotSupportedException(); }
      public void Insert( int index, T item ) { throw new NotSupportedException(); }
      public void Insert( int index, object value ) { throw new NotSupportedException(); }
      public bool Remove( T item ) { throw new NotSupportedException(); }
      public void Remove( object value ) { throw new NotSupportedException(); }
      public void RemoveAt( int index ) { throw new NotSupportedException(); }
      public void Clear() { throw new NotSupportedException(); }
      public void CopyTo( T[] array, int arrayIndex ) { throw new NotSupportedException(); }
      public void CopyTo( Array array, int index ) { throw new NotSupportedException(); }
   }
}

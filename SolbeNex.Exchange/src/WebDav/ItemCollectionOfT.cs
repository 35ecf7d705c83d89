using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Exchange.Properties;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using System;
using System.Text;
using System.Collections;

namespace SolbeNex.Exchange.WebDav
{
   /// <summary>
   /// Represents an WebDAV folder and succesors.
   /// </summary>
   public class ItemCollection<ItemType> : ObjectBase, IEnumerable<ItemType> where ItemType : Item, new()
   {

      /// <summary>
      /// Occurs when the refresh operation finished.
      /// </summary>
      public event AsyncCompletedEventHandler RefreshCompleted;

      private List<ItemType> _Items = new List<ItemType>();
      private Searcher<ItemType> _Searcher;
      private AsyncOperationContext _AsyncOperationContext = new AsyncOperationContext();

      internal ItemCollection(Uri url, Connection connection)
         : base(url, connection)
      {
         Initialize();
      }

      private void Initialize()
      {
         _Searcher = new Searcher<ItemType>(Url, Connection);
         _Searcher.ConstraintExpression = Expression.Equals<bool>("DAV:isfolder", false);
      }

      internal ItemCollection(string path, Connection connection)
         : base(path, connection)
      {
         Initialize();
      }

      /// <summary>
      /// Gets the number of direct and indirect descendants of the specified folder.
      /// </summary>
      public int Count
      {
         get
         {
            return _Items.Count;
         }
      }

      /// <summary>
      /// Gets the item at the specified position.
      /// </summary>
      /// <param name="index"> Index of the item which should be retrieved.</param>
      /// <returns> The item at the given position.</returns>
      /// <exception cref="System.ArgumentOutOfRangeException">Thrown if the specified index exceeds the range of the collection.</exception>
      public ItemType this[int index]
      {
         get
         {
            return _Items[index];
         }
      }

      public ItemType this[string name]
      {
         get
         {
            if (string.IsNullOrEmpty(name))
               throw (new ArgumentNullException("name"));
            // Normalize String to normaliuze umlauts e.g.
            name = name.Normalize(NormalizationForm.FormD);
            return (_Items.Find(item =>
            {
               string AbsoluteUrl = item.Url.AbsoluteUri;
               AbsoluteUrl = Uri.UnescapeDataString(AbsoluteUrl.Substring(AbsoluteUrl.LastIndexOf("/") + 1)).Normalize(NormalizationForm.FormD);
               return AbsoluteUrl.Equals(name, StringComparison.OrdinalIgnoreCase);
            }));
         }
      }

      #region Search Parameters
      /// <summary>
      /// Gets a list of property names which should be loaded.
      /// </summary>
      public IList<string> PropertiesToLoad
      {
         get
         {
            return _Searcher.PropertiesToLoad;
         }
      }

      /// <summary>
      /// Gets or sets a value defining the range of the search.
      /// </summary>
      public SearchScope Scope
      {
         get
         {
            return _Searcher.Scope;
         }
         set
         {
            _Searcher.Scope = value;
         }
      }

      /// <summary>
      /// Gets or sets a string filtering the search results.
      /// </summary>
      public string Constraints
      {
         get
         {
            return _Searcher.Constraints;
         }
         set
         {
            _Searcher.Constraints = value;
         }
      }

      /// <summary>
      /// Gets or sets an expression to filter the search results.
      /// </summary>
      public Expression ConstraintExpression
      {
         get
         {
            return _Searcher.ConstraintExpression;
         }
         set
         {
            _Searcher.ConstraintExpression = value;
         }
      }

      /// <summary>
      /// Gets or sets the sort mechanism.
      /// </summary>
      public string OrderBy
      {
         get
         {
            return _Searcher.OrderBy;
         }
         set
         {
            _Searcher.OrderBy = value;
         }
      }

      #endregion

      #region Enumerator

      IEnumerator<ItemType> IEnumerable<ItemType>.GetEnumerator()
      {
         return _Items.GetEnumerator();
      }

      /// <summary>
      /// Gets an enumerator which can be used to iterate through the objects in the ItemCollection.
      /// </summary>
      /// <returns> An enumerator which can be used to iterate through the objects in the ItemCollection.</returns>
      public IEnumerator GetEnumerator()
      {
         return _Items.GetEnumerator();
      }
      #endregion

      #region Refresh

      /// <summary>
      /// Retrieves the descendants of the given folder and saves the items in the collection.
      /// </summary>
      /// <exception cref="System.Net.WebException">Thrown if an exception occures while contacting the WebDAV server.</exception>
      public void Refresh()
      {
         using (AsyncOperation op = GetRefreshOperation())
         {
            op.RunSynchronously();
         }
      }

      /// <summary>
      /// Initiates an asynchronous operation which retrieves the descendants of the given folder and
      /// saves it in the collection.
      /// </summary>
      public void RefreshAsync()
      {
         _AsyncOperationContext.InitiatePendingAsyncOperation();
         AsyncOperation op = GetRefreshOperation();
         _AsyncOperationContext.RegisterPendingAsyncOperation(op);
         op.Completed += new EventHandler<CompletedEventArgs>(RefreshAsyncCompleted);
         op.Error += new EventHandler<ExceptionEventArgs>(RefreshAsyncError);
         op.Run();
      }

      /// <summary>
      /// Creates an operation which retrieves the descendants of the given folder and
      /// saves it in the collection.
      /// </summary>
      /// <returns> An operation which nests the refresh operation of the folder searcher.</returns>
      public virtual AsyncOperation GetRefreshOperation()
      {
         return new AsyncOperation(RefreshInternal());
      }

      private IEnumerable<OperationAction> RefreshInternal()
      {
         using (AsyncOperation operation = _Searcher.GetSearchOperation(SearchMode.FindAll))
         {

            yield return new NestedOperation(operation, true);
            _Items.Clear();
            _Items.AddRange(_Searcher.SearchResult);
         }
      }

      private void RefreshAsyncError(object sender, ExceptionEventArgs e)
      {
         _AsyncOperationContext.UnregisterPendingAsyncOperation();
         OnRefreshCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
      }

      private void RefreshAsyncCompleted(object sender, CompletedEventArgs e)
      {
         _AsyncOperationContext.UnregisterPendingAsyncOperation();
         OnRefreshCompleted(new AsyncCompletedEventArgs(null, e.Status == OperationStatus.Canceled, null));
      }

      /// <summary>
      /// Raises the RefreshCompleted event.
      /// </summary>
      /// <param name="e"> An object providing information about the occurred event.</param>
      protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
      {
         if (RefreshCompleted != null)
         {
            RefreshCompleted(this, e);
         }
      }

      #endregion

      /// <summary>
      /// Adds a new item to the collection.
      /// </summary>
      /// <param name="name"> The name of the item which will be added.</param>
      /// <returns> An object representing the item which was added to the collection.</returns>
      public ItemType Add(string name)
      {
         if (string.IsNullOrEmpty(name))
            throw (new ArgumentNullException("name"));
         name = name.Normalize();
         if (name.Contains("/"))
            throw new InvalidNameException(Resources.InvalidFilenameSpecified);

         string url = Url.ToString();
         if (!url.EndsWith("/"))
            url += "/";
         url += name;

         ItemType item = new ItemType();
         item.BaseItem = new SimpleItem(url, Connection, null);

         _Items.Add(item);
         return item;
      }
   }
}

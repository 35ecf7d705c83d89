using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using SolbeNex.Data;
using SolbeNex.Expressions;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange.WebDav
{
	public partial class FolderCollection
	{
        /// 
        /// Raised when the progress of an asynchronous refresh changes.
        /// 
        public event EventHandler<FindProgressChangedEventArgs> RefreshProgressChanged;
		
        /// 
        /// Returns a new refresh operation.
        /// 
        public virtual AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation(RefreshInternal());
        }
        
        /// 
        /// Loads the schema properties into the searcher, runs the search
        /// and replaces the folder list with its result.
        /// 
        private IEnumerable<OperationAction> RefreshInternal()
        {
            _SimpleSearcher.PropertiesToLoad.Clear();
            
            foreach(IPropertyDefinition property in GetSchemaProperties())
            {
                _SimpleSearcher.PropertiesToLoad.Add(property);
            }
            
			AsyncOperation findOperation = _SimpleSearcher.GetFindAllOperation();
			yield return new NestedOperation(findOperation);

			_Folders.Clear();
			foreach(SimpleItem item in _SimpleSearcher.SearchResult)
			{
				Folder resultItem = new Folder(item);
				resultItem.AssociatedMailbox = AssociatedMailbox;
				_Folders.Add(resultItem);
			}

		}		

        /// 
        /// Gets the properties that are loaded when a refresh call is fired.
        /// 
        protected virtual IEnumerable<IPropertyDefinition> GetSchemaProperties()
        {
            foreach(IPropertyDefinition property in SchemaHelper.ExtractFieldValues(typeof(WellknownProperties.Folder)))
            {
				yield return property;
            }
        }
        
        /// 
        /// Loads the subfolders synchronously.
        /// 
        public void Refresh()
        {
			GetRefreshOperation().RunSynchronously();
        }
        
        /// 
        /// Loads the subfolders asynchronously.
        /// 
        public void RefreshAsync()
        {
        	AsyncOperation operation = GetRefreshOperation();
			operation.Completed += new AsyncCompletedEventHandler(RefreshAsyncCompleted);
			operation.ProgressChanged += new ProgressStatusChangedEventHandler(RefreshAsyncProgressChanged);
			operation.Run();
        }
                
        /// 
        /// This event is fired when the RefreshAsync method terminated.
        /// 
        public event AsyncCompletedEventHandler RefreshCompleted;
		
        /// 
        /// Forwards the progress of the search operation.
        /// 
        private void RefreshAsyncProgressChanged(object sender, ProgressStatusChangedEventArgs e)
        {
        	FindProgressChangedEventArgs args;
        	FindProgress progress = (FindProgress)e.Status;
        	
        	args = new FindProgressChangedEventArgs(
        	        	progress.Range, 
        	        	progress.Count,
						e.UserState
        		);
			
			OnRefreshProgressChanged(args);
		}
        
		/// 
		/// This method is responsible for firing the ProgressChanged event. 
		/// 
        private void OnRefreshProgressChanged(FindProgressChangedEventArgs e)
        {
        	if (RefreshProgressChanged != null) 
        	{
       			RefreshProgressChanged(this, e);
        	}
        }

        /// 
        /// This method is responsible for firing the AsyncCompletedEventHandler. 
        /// 
        protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
        {
        	if (RefreshCompleted != null) 
        	{
       			RefreshCompleted(this, e);
        	}
        }
        
        private void RefreshAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
        	OnRefreshCompleted(e);
        }
	}
}

/*
 * Subscribes the collection to server-side update notifications for its folder and re-raises each
 * one as ContentChanged. The synchronous and asynchronous entry points both build the same
 * step-wise operation. That operation first cancels any earlier subscription, then adds a
 * one-level update subscription on the folder's address and connection, stores it and hooks its
 * trigger. The asynchronous path reports its end through EnableServersideNotificationsCompleted.
 * Add configures a child Folder marked as new under this folder's address.
 */
using System;
using System.ComponentModel;
using SolbeNex.Exchange.WebDav;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System.Collections.Generic;

namespace SolbeNex.Exchange.WebDav
{
	public partial class FolderCollection
	{
		public event EventHandler ContentChanged;		

		public event AsyncCompletedEventHandler EnableServersideNotificationsCompleted;
		
		private Subscription _Subscription;
		private readonly AsyncOperationTracker _OperationsTracker = new AsyncOperationTracker();
		
		public void EnableServersideNotifications()
		{
			GetEnableServersideNotificationsOperation().RunSynchronously();
		}
        
		public void EnableServersideNotificationsAsync()
		{
			AsyncOperation operation = GetEnableServersideNotificationsOperation();
			
			operation.Completed += new AsyncCompletedEventHandler(
			        	(sender, e) =>
			        	{
			        		OnEnableServersideNotificationsCompleted(e);
			        	});
			operation.Run();
		}
		
        private void OnEnableServersideNotificationsCompleted(AsyncCompletedEventArgs e)
        {
			if (EnableServersideNotificationsCompleted != null)
			{
				EnableServersideNotificationsCompleted(this, e);
			}
        }
		
		public virtual AsyncOperation GetEnableServersideNotificationsOperation()
		{
			// Each call wraps a fresh iterator, so every operation runs its steps from the start,
			// registered with the shared tracker.
			return new AsyncOperation("EnableServersideNotifications", EnableServersideNotificationsInternal(), _OperationsTracker, false, null);
		}

		private IEnumerable<OperationAction> EnableServersideNotificationsInternal()
		{
			// The earlier subscription is cancelled as its own nested step before the new one is
			// added.
			if (_Subscription != null)
			{
				yield return new NestedOperation(_Subscription.GetCancelOperation());
			}
			AsyncOperation<Subscription> operation = SubscriptionManager.GetAddOperation(_Folder.Address, SubscriptionType.Update, Depth.OneLevel, false, _Folder.Connection);
			yield return new NestedOperation(operation);
			// This is read only after the nested add step has been yielded.
			_Subscription = operation.Result;
			_Subscription.SubscriptionTriggered += 
			        	new EventHandler(
			         		(sender, e) =>
			         		{
			         			OnContentChanged(EventArgs.Empty);
			         		});
		}

		private void OnContentChanged(EventArgs e)
		{
			if (ContentChanged != null) 
			{
				ContentChanged(this, e);
			}
		}
		        
		public Folder Add(string name, FolderType folderType)
		{
			// The child's URL comes from this folder's address plus the relative name, and it
			// reuses this folder's connection.
			Folder folder = new Folder(HttpPathUtility.GetUrlForRelativeName(_Folder.Address, name), _Folder.Connection);
			
			folder.AssociatedMailbox = _Folder.AssociatedMailbox;
			folder.IsNew = true;
			folder.FolderType = folderType;
			return folder;
		}		
	}
}

/*
 * Wraps one WebDAV item on an Exchange server: it holds the item's loaded properties and offers
 * refresh, save, delete, copy, move, rename and security-descriptor reset. Each action is built by
 * a Get...Operation method, mostly from the Methods helpers, and then either run synchronously
 * inside a using block or started asynchronously. The async path registers the operation with
 * AsyncOperationContext and hands it the matching progress handlers. Private Completed/Error
 * handlers then unregister it and raise the public completed event. A refresh replaces the
 * property collection that the default save patches back to the server and that the security
 * helpers read and rewrite.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using SolbeNex.Exchange.Security;
using SolbeNex.Security;
using SolbeNex.Exchange.WebDav.Request;
using SolbeNex.Exchange.WebDav.Responses;
using SolbeNex.Exchange.WebDav.Events;
using System.ComponentModel;
using SolbeNex.Threading;
using IO = SolbeNex.IO;
using SolbeNex.Exchange.Properties;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// Basisklasse für Dateien und Ordner
	/// </summary>
	public abstract class ItemBase : ObjectBase
	{
		#region Variablen

		#region Events
				
		/// <summary>
		/// Backing delegate for RefreshProgressChanged. RefreshAsync passes its value at call time
		/// to the operation, so only handlers attached before that call get progress for it.
		/// </summary>
		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _RefreshProgressChanged;

		/// <summary>
		/// Delegate.Combine and Delegate.Remove give the same result as += and -=. Combining with a
		/// null field yields just the new handler, and removing the last handler sets the field
		/// back to null.
		/// </summary>
		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> RefreshProgressChanged
		{
			add
			{
				_RefreshProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_RefreshProgressChanged, value);
			}

			remove
			{
				_RefreshProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_RefreshProgressChanged, value);
			}
		}

		/// <summary>
		/// In this class it is raised only from the RefreshAsync handlers; the synchronous Refresh
		/// does not raise it.
		/// </summary>
		event AsyncCompletedEventHandler _RefreshCompleted;

		public event AsyncCompletedEventHandler RefreshCompleted
		{
			add
			{
				_RefreshCompleted += value;
			}

			remove
			{
				_RefreshCompleted -= value;
			}
		}

		/// <summary>
		/// Handed to the operation by SaveAsync at call time, in the same way as the refresh
		/// progress delegate.
		/// </summary>
		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _SaveProgressChanged;

		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> SaveProgressChanged
		{
			add
			{
				_SaveProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_SaveProgressChanged, value);
			}

			remove
			{
				_SaveProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_SaveProgressChanged, value);
			}
		}

		/// <summary>
		/// Raised by OnSaveCompleted after the pending operation has been unregistered.
		/// </summary>
		event AsyncCompletedEventHandler _SaveCompleted;

		public event AsyncCompletedEventHandler SaveCompleted
		{
			add
			{
				_SaveCompleted += value;
			}
			
			remove
			{
				_SaveCompleted -= value;
			}
		}

		/// <summary>
		/// Used both by DeleteAsync, which passes it to the operation, and by OnDeleteProgress,
		/// which invokes it directly.
		/// </summary>
		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _DeleteProgressChanged;

		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> DeleteProgressChanged
		{
			add
			{
				_DeleteProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_DeleteProgressChanged, value);
			}
			
			remove
			{
				_DeleteProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_DeleteProgressChanged, value);
			}
		}

		/// <summary>
		/// Raised by OnDeleteCompleted; a cancel or any other non-success status without an
		/// exception arrives with Cancelled set.
		/// </summary>
		event AsyncCompletedEventHandler _DeleteCompleted;

		public event AsyncCompletedEventHandler DeleteCompleted
		{
			add
			{
				_DeleteCompleted += value;
			}

			remove
			{
				_DeleteCompleted -= value;
			}
		}

		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _CopyProgressChanged;
		
		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> CopyProgressChanged
		{
			add
			{
				_CopyProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_CopyProgressChanged, value);
			}
			
			remove
			{
				_CopyProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_CopyProgressChanged, value);
			}
		}

		/// <summary>
		/// Uses CopyCompletedEventArgs instead of AsyncCompletedEventArgs so that a successful copy
		/// can carry the new SimpleItem; failures carry the exception and cancels a flag.
		/// </summary>
		event EventHandler<CopyCompletedEventArgs> _CopyCompleted;

		public event EventHandler<CopyCompletedEventArgs> CopyCompleted
		{
			add
			{
				_CopyCompleted += value;
			}
			
			remove
			{
				_CopyCompleted -= value;
			}
		}

		/// <summary>
		/// Passed to the MOVE operation by MoveAsync; Rename uses its own delegate even though it
		/// also sends a MOVE.
		/// </summary>
		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _MoveProgressChanged;

		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> MoveProgressChanged
		{
			add
			{
				_MoveProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_MoveProgressChanged, value);
			}
			
			remove
			{
				_MoveProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_MoveProgressChanged, value);
			}
		}

		event AsyncCompletedEventHandler _MoveCompleted;

		public event AsyncCompletedEventHandler MoveCompleted
		{
			add
			{
				_MoveCompleted += value;
			}

			remove
			{
				_MoveCompleted -= value;
			}
		}

		/// <summary>
		/// Raised by the rename handlers; any non-success status without an exception is reported
		/// as cancelled.
		/// </summary>
		event AsyncCompletedEventHandler _RenameCompleted;

		public event AsyncCompletedEventHandler RenameCompleted
		{
			add
			{
				_RenameCompleted += value;
			}

			remove
			{
				_RenameCompleted -= value;
			}
		}

		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _RenameProgressChanged;

		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> RenameProgressChanged
		{
			add
			{
				_RenameProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_RenameProgressChanged, value);
			}
			
			remove
			{
				_RenameProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_RenameProgressChanged, value);
			}
		}
			
		/// <summary>
		/// Raised only from the ResetSecurityDescriptorAsync handlers, never by the synchronous
		/// ResetSecurityDescriptor.
		/// </summary>
		event AsyncCompletedEventHandler _ResetSecurityDescriptorCompleted;

		public event AsyncCompletedEventHandler ResetSecurityDescriptorCompleted
		{
			add
			{
				_ResetSecurityDescriptorCompleted += value;
			}

			remove
			{
				_ResetSecurityDescriptorCompleted -= value;
			}
		}

		event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> _ResetSecurityDescriptorProgressChanged;

		public event SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus> ResetSecurityDescriptorProgressChanged
		{
			add
			{
				_ResetSecurityDescriptorProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Combine(_ResetSecurityDescriptorProgressChanged, value);
			}
			
			remove
			{
				_ResetSecurityDescriptorProgressChanged = (SolbeNex.Threading.ProgressChangedEventHandler<SolbeNex.Exchange.WebDav.Request.RequestStatus>)System.Delegate.Remove(_ResetSecurityDescriptorProgressChanged, value);
			}
		}

		
		#endregion 

		/// <summary>
		/// Current property set. A successful refresh replaces it as a whole, the security helpers
		/// read and rewrite it, and the default save sends all of it.
		/// </summary>
		private PropertyCollection _Properties;
		/// <summary>
		/// Extra property names requested on refresh, beyond those implied by
		/// DefaultPropertiesToLoad.
		/// </summary>
		List<string> _PropertiesToLoad;
		/// <summary>
		/// Flags read by RefreshOperationInternal; FolderInformation and SecurityInformation each
		/// add fixed names to the request.
		/// </summary>
		private DefaultProperties _DefaultPropertiesToLoad;
		
		#endregion

		#region Properties

		/// <summary>
		/// Returns the live list, not a copy, so names added here take effect on the next refresh.
		/// </summary>
		public IList<string> PropertiesToLoad
		{
			get
			{
				return _PropertiesToLoad;
			}
		}

		public DefaultProperties DefaultPropertiesToLoad
		{
			get
			{
				return _DefaultPropertiesToLoad;
			}
			set
			{
				_DefaultPropertiesToLoad = value;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Names given here only mark what to request; nothing is loaded until Refresh or
		/// RefreshAsync runs.
		/// </summary>
		protected ItemBase(string path, Connection connection, params string[] propertiesToLoad)
			: base(path, connection)
		{
			Initialize(propertiesToLoad);
		}

		/// <summary>
		/// Gives both constructors a non-null collection and list, so later code never has to check
		/// for null; a null name array leaves the list empty.
		/// </summary>
		private void Initialize(string[] propertiesToLoad)
		{
			// init properties
			_Properties = new PropertyCollection();

			// init list of properties to load
			_PropertiesToLoad = new List<string>();

			// add properties
			if (propertiesToLoad != null)
			{
				_PropertiesToLoad.AddRange(propertiesToLoad);
			}
		}

		/// <summary>
		/// Builds an item from properties already in hand, as ToFolder does. The load list starts
		/// empty, and the collection made by Initialize is swapped for one holding the given
		/// properties, which stays empty when properties is null.
		/// </summary>
		protected ItemBase(Uri url, Connection connection, IEnumerable<Property> properties)
			: base(url, connection)
		{
			Initialize(new string[0]);

			_Properties = new PropertyCollection();
			if (properties != null)
			{
				_Properties.AddRange(properties);
			}
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			return Url.ToString();
		}

		/// <summary>
		/// Tries three descriptor property names in a fixed order and returns the first one found.
		/// All three are requested only when a refresh ran with SecurityInformation in
		/// DefaultPropertiesToLoad. Without that, none is present and
		/// SecurityInformationMissingException is thrown.
		/// </summary>
		protected Property<byte[]> GetSecurityDescriptorProperty()
		{
			Property<byte[]> property;
			if (!Properties.TryGetProperty("http://schemas.microsoft.com/exchange/ntsecuritydescriptor", out property)
				&& !Properties.TryGetProperty("http://schemas.microsoft.com/mapi/proptag/x0e270102", out property)
				&& !Properties.TryGetProperty("http://schemas.microsoft.com/mapi/proptag/x3fe0000d", out property))
			{
				throw new SecurityInformationMissingException("The security information was not loaded during the last refresh operation! Ensure that Item.DefaultProperties is correctly set.");
			}
			return property;
		}

		protected void SetSecurityInternal(ExchangeSecurity security)
		{
			Property<byte[]> security_descriptor_property = GetSecurityDescriptorProperty();

			// Keeps the first 8 bytes of the stored value and writes the serialized security right
			// after them. For example, a BinaryLength of 100 gives a 108-byte buffer, with the
			// security at offsets 8 to 107. The stored value must be at least 8 bytes long, or
			// BlockCopy throws.
			byte[] newBuffer = new byte[8 + security.BinaryLength];
			Buffer.BlockCopy(security_descriptor_property.Value, 0, newBuffer, 0, 8);
			security.GetBinaryForm(newBuffer, 8);

			// Only the in-memory property changes; Save or SaveAsync must follow to send it to the
			// server.
			security_descriptor_property.Value = newBuffer;
		}

		/// <summary>
		/// Builds a PROPPATCH for every property currently in the collection, not just the changed
		/// ones; subclasses may override this to save differently.
		/// </summary>
		public virtual AsyncOperation<RequestStatus> GetSaveOperation()
		{
			return Methods.PropPatch(Url, Properties);
		}

		public void Save()
		{
			// The using block disposes the operation whether it finishes or throws.
			using (AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> operation = GetSaveOperation())
			{
				operation.RunSynchronously();
			}
		}

		public void SaveAsync()
		{
			// Order matters: the context is prepared before the operation is created, and the
			// operation is registered before Run. The Unregister call in the completion handlers
			// then pairs with this registration.
			AsyncOperationContext.InitiatePendingAsyncOperation();
			AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> operation = GetSaveOperation();
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			// Subscribes the handlers present in the backing field at this moment; a handler added
			// to SaveProgressChanged later does not reach this operation.
			operation.ProgressChanged += _SaveProgressChanged;
			operation.Completed += SaveAsyncCompleted;
			operation.Error += SaveAsyncError;
			operation.Run();
		}
		
		/// <summary>
		/// Failure path: it unregisters first, then reports the exception with Cancelled false.
		/// </summary>
		private void SaveAsyncError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnSaveCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
		}

		private void SaveAsyncCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();

			// Only RanToCompletion and Canceled lead to SaveCompleted; for any other status this
			// handler raises nothing.
			switch (e.Status)
			{
				case SolbeNex.Threading.OperationStatus.RanToCompletion:
					OnSaveCompleted(new AsyncCompletedEventArgs(null, false, null));
					break;
				case SolbeNex.Threading.OperationStatus.Canceled:
					OnSaveCompleted(new AsyncCompletedEventArgs(null, true, null));
					break;
			}
		}

		protected virtual void OnSaveCompleted(AsyncCompletedEventArgs e)
		{
			if (_SaveCompleted != null)
			{
				_SaveCompleted(this, e);
			}
		}

		/// <summary>
		/// Wraps the iterator below. Its body does not start until the returned operation is run,
		/// so PropertiesToLoad and DefaultPropertiesToLoad are read at run time.
		/// </summary>
		public virtual AsyncOperation<RequestStatus> GetRefreshOperation()
		{
			return new AsyncOperation<RequestStatus>(RefreshOperationInternal());
		}

		/// <summary>
		/// Runs the PROPFIND as one nested step and stores its result once that step ends.
		/// </summary>
		IEnumerable<OperationAction> RefreshOperationInternal()
		{
			ProgressUpdate<RequestStatus> progress = new ProgressUpdate<RequestStatus>();

			// clone list
			List<string> properties = new List<string>(PropertiesToLoad);

			// add required properties if the folder information is requested
			if ((DefaultPropertiesToLoad & DefaultProperties.FolderInformation) != 0)
			{
				// Names go into a copy of PropertiesToLoad, so repeated refreshes do not grow the
				// caller's list. Names that are already there are not removed as duplicates.
				properties.Add("DAV:isfolder");
			}

			// add required properties if the security information is requested
			if ((DefaultPropertiesToLoad & DefaultProperties.SecurityInformation) != 0)
			{
				// All three descriptor names are requested because GetSecurityDescriptorProperty
				// accepts whichever one comes back. Example: two names in PropertiesToLoad plus
				// both flags send six names in the PROPFIND.
				properties.Add("http://schemas.microsoft.com/exchange/ntsecuritydescriptor");
				properties.Add("http://schemas.microsoft.com/mapi/proptag/x3fe0000d");
				properties.Add("http://schemas.microsoft.com/mapi/proptag/x0e270102");
			}
			
			using (AsyncOperation<RequestStatus, PropertyCollection> operation = Methods.PropFind(Url, properties.ToArray()))
			{
				// Yields the PROPFIND as a nested operation that reports through the shared
				// progress object; execution resumes here after it ends.
				yield return new NestedOperation<RequestStatus>(operation, true, progress);

				// On failure or cancellation the previous collection is kept unchanged.
				if (operation.Status == OperationStatus.RanToCompletion)
				{
					// Replaces the whole collection, dropping any unsaved local edits, before
					// OnProcessRefreshCompleted runs.
					_Properties = operation.Result;

					OnProcessRefreshCompleted();
				}
			}
		}


		/// <summary>
		/// Builds a DELETE for Url; subclasses may override it.
		/// </summary>
		public virtual SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> GetDeleteOperation()
		{
			return Methods.Delete(Url);
		}

		public void Delete()
		{
			using (var operation = GetDeleteOperation())
			{
				operation.RunSynchronously();
			}
		}

		public void DeleteAsync()
		{
			// Same sequence as SaveAsync: prepare the context, register the operation, attach the
			// handlers, then run.
			AsyncOperationContext.InitiatePendingAsyncOperation();
			
			var operation = GetDeleteOperation();
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			operation.Completed += DeleteAsyncCompleted;
			operation.Error += DeleteAsyncError;
			operation.ProgressChanged += _DeleteProgressChanged;
			operation.Run();
		}
		
		private void DeleteAsyncError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnDeleteCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
		}

		private void DeleteAsyncCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			// Unlike refresh, any status other than RanToCompletion is reported as cancelled.
			OnDeleteCompleted(new AsyncCompletedEventArgs(null, e.Status != SolbeNex.Threading.OperationStatus.RanToCompletion, null));
		}

		public void Refresh()
		{
			// Properties are updated only when the PROPFIND completes; a failure leaves the old
			// values in place.
			using (AsyncOperation<RequestStatus> operation = GetRefreshOperation())
			{
				operation.RunSynchronously();
			}
		}


		public void RefreshAsync()
		{
			AsyncOperationContext.InitiatePendingAsyncOperation();
			AsyncOperation<RequestStatus> operation = GetRefreshOperation();
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			operation.ProgressChanged += _RefreshProgressChanged;
			operation.Completed += RefreshAsyncCompleted;
			operation.Error += RefreshAsyncError;
			operation.Run();
		}

		private void RefreshAsyncError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnRefreshCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
		}

		private void RefreshAsyncCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			// Only Canceled counts as cancelled here; any other status that arrives without an
			// exception is reported as success.
			OnRefreshCompleted(new AsyncCompletedEventArgs(null, e.Status == SolbeNex.Threading.OperationStatus.Canceled, null));
		}

		protected virtual void OnRefreshCompleted(AsyncCompletedEventArgs e)
		{
			// call event listeners
			if (_RefreshCompleted != null)
			{
				_RefreshCompleted(this, e);
			}
		}

		/// <summary>
		/// Raises DeleteProgressChanged directly, whereas DeleteAsync gives the same handlers to
		/// the operation itself.
		/// </summary>
		protected virtual void OnDeleteProgress(SolbeNex.Threading.ProgressChangedEventArgs<SolbeNex.Exchange.WebDav.Request.RequestStatus> e)
		{
			// call event listeners
			if (_DeleteProgressChanged != null)
			{
				_DeleteProgressChanged(this, e);
			}
		}

		protected virtual void OnDeleteCompleted(AsyncCompletedEventArgs e)
		{
			// call event listeners
			if (_DeleteCompleted != null)
			{
				_DeleteCompleted(this, e);
			}
		}

		#endregion

		/// <summary>
		/// Replaced by each successful refresh, so a reference kept from before a refresh no longer
		/// reflects the item.
		/// </summary>
		public PropertyCollection Properties
		{
			get
			{
				return _Properties;
			}
		}

		/// <summary>
		/// Creates a Folder for the same Url and Connection, using the property-based constructor
		/// with this item's current properties.
		/// </summary>
		public Folder ToFolder()
		{
			return new Folder(Url, Connection, Properties);
		}

		/// <summary>
		/// Resolves path through Connection.CreateUrl and builds a COPY whose result is a
		/// SimpleItem for the new item.
		/// </summary>
		public AsyncOperation<RequestStatus, SimpleItem> GetCopyOperation(string path, CopyOption option, Depth scope)
		{
			return Methods.Copy(Url, Connection.CreateUrl(path), option, scope);
		}

		protected virtual void OnCopyCompleted(CopyCompletedEventArgs e)
		{
			// call event listeners
			if (_CopyCompleted != null)
			{
				_CopyCompleted(this, e);
			}
		}

		public SimpleItem Copy(string path, CopyOption option, Depth scope)
		{
			using (AsyncOperation<RequestStatus, SimpleItem> operation = GetCopyOperation(path, option, scope))
			{
				operation.RunSynchronously();
				// Result is read inside the using block, before the operation is disposed.
				return operation.Result;
			}
		}

		public void CopyAsync(string path, CopyOption option, Depth scope)
		{
			AsyncOperationContext.InitiatePendingAsyncOperation();

			AsyncOperation<RequestStatus, SimpleItem> operation = GetCopyOperation(path, option, scope);
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			operation.ProgressChanged += _CopyProgressChanged;
			operation.Error += CopyInternalError;
			operation.Completed += CopyInternalCompleted;
			operation.Run();
		}

		private void CopyInternalCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();

			// The sender is the operation that CopyAsync subscribed to, so the cast matches what
			// CopyAsync created.
			AsyncOperation<RequestStatus, SimpleItem> operation = (AsyncOperation<RequestStatus, SimpleItem>)sender;

			if (e.Status == SolbeNex.Threading.OperationStatus.RanToCompletion)
			{
				// On success the args carry the new item; any other status is reported through the
				// cancelled constructor.
				OnCopyCompleted(new CopyCompletedEventArgs(operation.Result));
			}
			else
			{
				OnCopyCompleted(new CopyCompletedEventArgs(true));
			}
		}

		/// <summary>
		/// The exception is reported through CopyCompletedEventArgs, not AsyncCompletedEventArgs.
		/// </summary>
		private void CopyInternalError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnCopyCompleted(new CopyCompletedEventArgs(e.Exception));
		}

		/// <summary>
		/// Same target resolution as GetCopyOperation, but builds a MOVE, which yields no result
		/// item.
		/// </summary>
		public SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> GetMoveOperation(string path, CopyOption option, Depth scope)
		{
			return Methods.Move(Url, Connection.CreateUrl(path), option, scope);
		}

		protected virtual void OnMoveCompleted(AsyncCompletedEventArgs e)
		{
			// call event listeners
			if (_MoveCompleted != null)
			{
				_MoveCompleted(this, e);
			}
		}


		public void Move(string path, CopyOption option, Depth scope)
		{
			using (SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> operation = GetMoveOperation(path, option, scope))
			{
				operation.RunSynchronously();
			}
		}

		public void MoveAsync(string path, CopyOption option, Depth scope)
		{
			// Follows the same order as the other async methods; the handlers below unregister
			// before MoveCompleted is raised.
			AsyncOperationContext.InitiatePendingAsyncOperation();

			SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> operation = GetMoveOperation(path, option, scope);
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			operation.ProgressChanged += _MoveProgressChanged;
			operation.Error += MoveInternalError;
			operation.Completed += MoveInternalCompleted;
			operation.Run();
		}

		private void MoveInternalCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			// unregister pending operation
			AsyncOperationContext.UnregisterPendingAsyncOperation();

			if (e.Status == SolbeNex.Threading.OperationStatus.RanToCompletion)
			{
				OnMoveCompleted(new AsyncCompletedEventArgs(null, false, null));
			}
			else
			{
				OnMoveCompleted(new AsyncCompletedEventArgs(null, true, null));
			}
		}

		private void MoveInternalError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnMoveCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
		}

		/// <summary>
		/// Erstellt einen neuen Vorgang um diese Datei zu verschieben
		/// </summary>
		/// <param name="newName">Definiert den Namen der Datei im Ziel-Ordner</param>
		public SolbeNex.Threading.AsyncOperation<SolbeNex.Exchange.WebDav.Request.RequestStatus> GetRenameOperation(string newName)
		{
			// An empty name is also refused, and both cases throw ArgumentNullException.
			if (string.IsNullOrEmpty(newName))
			{
				throw new ArgumentNullException("newName");
			}

			// Normalize converts to Unicode form C before the slash check and the URI building.
			newName = newName.Normalize();
			// A slash would make the name point into another folder, so it is refused.
			if (newName.Contains("/"))
			{
				throw new InvalidNameException(SolbeNex.Exchange.Properties.Resources.InvalidFilenameSpecified);
			}

			// Relative resolution replaces the part after Url's last slash: a base ending in
			// /inbox/a.eml with b.eml gives /inbox/b.eml. If Url ends in a slash, the name is
			// added beneath it.
			Uri destination = new Uri(Url, newName);

			// A rename is a shallow MOVE with CopyOption.None, so it goes through the same server
			// call as Move.
			return Methods.Move(Url, destination, CopyOption.None, Depth.Shallow);
		}

		protected virtual void OnRenameCompleted(AsyncCompletedEventArgs e)
		{
			// call event listeners
			if (_RenameCompleted != null)
			{
				_RenameCompleted(this, e);
			}
		}

		public void Rename(string newName)
		{
			using (AsyncOperation<RequestStatus> operation = GetRenameOperation(newName))
			{
				operation.RunSynchronously();
			}
		}
	
		public void RenameAsync(string newName)
		{
			AsyncOperationContext.InitiatePendingAsyncOperation();

			// Validation errors from GetRenameOperation are thrown here, after the context was
			// prepared but before anything is registered.
			AsyncOperation<RequestStatus> operation = GetRenameOperation(newName);
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			operation.ProgressChanged += _RenameProgressChanged;
			operation.Error += RenameInternalError;
			operation.Completed += RenameInternalCompleted;
			operation.Run();
		}

		private void RenameInternalCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();

			// Mirrors the move handler: success or cancel, with no result object.
			if (e.Status == SolbeNex.Threading.OperationStatus.RanToCompletion)
			{
				OnRenameCompleted(new AsyncCompletedEventArgs(null, false, null));
			}
			else
			{
				OnRenameCompleted(new AsyncCompletedEventArgs(null, true, null));
			}
		}

		private void RenameInternalError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnRenameCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
		}

		/// <summary>
		/// Builds the reset request for Url; unlike SetSecurityInternal, it does not touch the
		/// local Properties.
		/// </summary>
		public AsyncOperation<RequestStatus> GetResetSecurityDescriptorOperation()
		{
			return Methods.ResetSecurityDescriptor(Url);
		}

		protected virtual void OnResetSecurityDescriptorCompleted(AsyncCompletedEventArgs e)
		{
			// call event listeners
			if (_ResetSecurityDescriptorCompleted != null)
			{
				_ResetSecurityDescriptorCompleted(this, e);
			}
		}

		public void ResetSecurityDescriptor()
		{
			using (AsyncOperation<RequestStatus> operation = GetResetSecurityDescriptorOperation())
			{
				operation.RunSynchronously();
			}
		}

		public void ResetSecurityDescriptorAsync()
		{
			// Same registration order as the other async methods.
			AsyncOperationContext.InitiatePendingAsyncOperation();

			AsyncOperation<RequestStatus> operation = GetResetSecurityDescriptorOperation();
			AsyncOperationContext.RegisterPendingAsyncOperation(operation);
			operation.ProgressChanged += _ResetSecurityDescriptorProgressChanged;
			operation.Error += ResetSecurityDescriptorInternalError;
			operation.Completed += ResetSecurityDescriptorInternalCompleted;
			operation.Run();
		}

		private void ResetSecurityDescriptorInternalCompleted(object sender, SolbeNex.Threading.CompletedEventArgs e)
		{
			AsyncOperationContext.UnregisterPendingAsyncOperation();

			// Any status other than RanToCompletion is reported as cancelled.
			if (e.Status == SolbeNex.Threading.OperationStatus.RanToCompletion)
			{
				OnResetSecurityDescriptorCompleted(new AsyncCompletedEventArgs(null, false, null));
			}
			else
			{
				OnResetSecurityDescriptorCompleted(new AsyncCompletedEventArgs(null, true, null));
			}
		}

		private void ResetSecurityDescriptorInternalError(object sender, SolbeNex.Threading.ExceptionEventArgs e)
		{
			// Unregisters before raising the event, as every other error handler here does.
			AsyncOperationContext.UnregisterPendingAsyncOperation();
			OnResetSecurityDescriptorCompleted(new AsyncCompletedEventArgs(e.Exception, false, null));
		}
	}
}

/*
 * Base for folders on the server: it lazily opens a collection of child folders and reads and
 * writes the folder's security descriptor. When the folder was constructed as new, it is saved by
 * creating it with MKCOL and its properties instead of through the inherited save. The creation
 * flag is cleared only after that request succeeds. Disposing also disposes the child folder
 * collection if it was ever opened.
 */
namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using SolbeNex.Exchange.Security;
    using SolbeNex.Exchange.WebDav.Request;
    using SolbeNex.Threading;

    public abstract class FolderBase : ItemBase, IDisposable
    {
        bool _FolderNeedsCreation;

        FolderCollection _Folders;

        public bool FolderNeedsCreation
        {
            get { return _FolderNeedsCreation; }
            protected set { this._FolderNeedsCreation = value; }
        }

        public FolderCollection Folders
        {
            // Synchronized, so concurrent first reads create only one FolderCollection, built from
            // this folder's Url and Connection.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                if (_Folders == null)
                {
                    _Folders = new FolderCollection(Url, Connection);
                }
                return _Folders;
            }
        }

        protected FolderBase(string path, Connection connection, params string[] propertiesToLoad) : this(path, connection, false, propertiesToLoad) { }

        protected FolderBase(Uri url, Connection connection, IEnumerable<Property> properties)
            : base(url, connection, properties) { }
        
        protected FolderBase(string path, Connection connection, bool isNew, params string[] propertiesToLoad)
            : base(path, connection, propertiesToLoad)
        {
            _FolderNeedsCreation = isNew;
        }

        public virtual FolderSecurity GetSecurity()
        {
            return new FolderSecurity(GetSecurityDescriptorProperty().Value, 8, Connection);
        }

        public virtual void SetSecurity(FolderSecurity security)
        {
            this.SetSecurityInternal(security);
        }

        public override AsyncOperation<RequestStatus> GetSaveOperation()
        {
            if (!this.FolderNeedsCreation)
            {
                return base.GetSaveOperation();
            }

            // SaveInternal is an iterator, so MKCOL is not issued until the returned operation
            // enumerates it.
            return new AsyncOperation<RequestStatus>(this.SaveInternal());
        }

        IEnumerable<OperationAction> SaveInternal()
        {
            using (AsyncOperation op = Methods.MKCol(this.Url, this.Properties))
            {
                yield return new NestedOperation(op, true, new Type[0]);
                if (op.Status == OperationStatus.Succeeded)
                {
                    // Reached after the nested MKCOL finishes; on any other status the flag stays
                    // set and the next save tries to create the folder again.
                    _FolderNeedsCreation = false;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            if (_Folders != null)
            {
                _Folders.Dispose();
            }
        }
    }
}

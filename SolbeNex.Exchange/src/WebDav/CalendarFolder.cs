/*
 * Mirrors a calendar folder's permissions onto a companion free/busy folder addressed under the
 * mailbox. Refresh runs the base refresh, then tries to load the companion and tolerates its
 * absence; only a successful load enables the mirroring. SetSecurity copies the new permissions
 * onto the companion and marks it, so the next save writes the calendar first and then the
 * companion.
 */
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Exchange.Security;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Principal;
using System.Net.Mime;
using System.Resources;

namespace SolbeNex.Exchange.WebDav
{
    internal class CalendarFolder
        : Folder
    {
        private const String LocalFreeBusyPath = "NON_IPM_SUBTREE/FreeBusy Data";
        private Folder _FreeBusyFolder;
        private Boolean _SecurityHasChanged;
        /// <summary>
        /// True once a refresh has loaded the companion folder; UpdateFreeBusySecurityDescriptor
        /// does nothing until then.
        /// </summary>
        private bool _IslocalFreeBusyFolderLoaded;


        public CalendarFolder(String relativePath, Uri mailboxAddress, Connection connection)
            : base(relativePath, connection)
        {
            Initialize(connection, mailboxAddress);
        }


        public CalendarFolder(Uri address, Uri mailboxAddress, Connection connection)
            : base(address, connection)
        {
            Initialize(connection, mailboxAddress);
        }


        private void Initialize(Connection connection, Uri mailboxAddress)
        {
            // A slash is added only when missing, so a mailbox address with or without a trailing
            // slash gets exactly one separator before the sub-path.
            String publicMailboxPath = mailboxAddress.ToString();
            if (!publicMailboxPath.EndsWith("/"))
            {
                publicMailboxPath += "/";
            }
            publicMailboxPath += LocalFreeBusyPath;
            this._FreeBusyFolder = new Folder(publicMailboxPath, connection);
        }


        /// <summary>Gibt eine Operation zurück, die beim Ausführen die Eigenschaften neu lädt die mit <see cref="WebDavProperties"/> gekenzeichnet sind.</summary>
        public override AsyncOperation GetRefreshOperation()
        {
            return new AsyncOperation(RefreshInternal(), base.GetRefreshOperation());
        }


        private IEnumerable<OperationAction> RefreshInternal()
        {
            // Benutzereigenschaften laden
            yield return new ExecuteBaseOperation();

            //  Berechtigungen laden
            AsyncOperation operation = this._FreeBusyFolder.GetRefreshOperation();
            // Passing Exception lets the nested refresh fail without ending this one, so its
            // status and error can be inspected below.
            yield return new NestedOperation(operation, typeof(Exception));

            if (operation.OperationStatus == OperationStatus.Failed)
            {
                WebException ex = operation.Error as WebException;
                // A missing companion folder, reported either as RessourceNotFoundException or as
                // an HTTP 404 response, ends the refresh without error and leaves the loaded flag
                // false; any other failure is rethrown.
                if (operation.Error is RessourceNotFoundException || (ex != null && ex.Response is HttpWebResponse && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound))
                {
                    yield break;
                }
                else
                {
                    yield return new RethrowOperation(operation.Error);
                }
            }
            else
            {
                _IslocalFreeBusyFolderLoaded = true;
            }
        }



        public override void SetSecurity(FolderSecurity security)
        {
            base.SetSecurity(security);

            UpdateFreeBusySecurityDescriptor(security);
            _SecurityHasChanged = true;
        }


        private void UpdateFreeBusySecurityDescriptor(FolderSecurity security)
        {
            if (!_IslocalFreeBusyFolderLoaded)
            {
                return;
            }

            // Berechtigungen prüfen, dazu die vorhandenen Berechtigungen laden

            FolderSecurity localSec = this._FreeBusyFolder.GetSecurity();

            // Distinct identities currently on the companion folder; whatever is left after the
            // next loop has no entry in the new permissions and is removed.
            List<SecurityIdentifier> localAces = new List<SecurityIdentifier>();
            foreach (FolderAce ace in localSec.GetAccessControlEntries())
            {
                if (!localAces.Contains(ace.IdentityReference))
                    localAces.Add(ace.IdentityReference);
            }

            foreach (FolderAce ace in security.GetAccessControlEntries())
            {
                // An identity is struck from the removal list before its access is set, so it is
                // kept even if setting fails. Example: companion has A and B, new permissions have
                // B and C; B and C get the new masks and A is removed.
                if (localAces.Contains(ace.IdentityReference))
                {
                    localAces.Remove(ace.IdentityReference);
                }

                try
                {
                    localSec.DangerousSetAccess(ace.IdentityReference, ace.FolderAccessMask, ace.ItemAccessMask);
                }
                catch (IdentityNotMappedException)
                {
                    // Wenn die Identität nicht aufgelöst werden kann dann ignorieren.
                }
            }

            foreach (SecurityIdentifier id in localAces)
            {
                localSec.RemoveAccess(id);
            }

            // Only assigns the edited permissions; they reach the server when SaveInternal saves
            // the companion folder.
            this._FreeBusyFolder.SetSecurity(localSec);
        }


        public override AsyncOperation GetSaveOperation()
        {
            return new AsyncOperation(SaveInternal(), base.GetSaveOperation());
        }


        private IEnumerable<OperationAction> SaveInternal()
        {
            yield return new ExecuteBaseOperation();
            // The companion is saved after the calendar's own save, and the flag is cleared only
            // once execution resumes after that nested save.
            if (_SecurityHasChanged)
            {
                yield return new NestedOperation(this._FreeBusyFolder.GetSaveOperation());
                _SecurityHasChanged = false;
            }
        }

    }

}

/*
 * Internal directory lookups, each returned as an AsyncOperation: the mailbox URIs for a user, the
 * address list container and the default SMTP domain.
 */
using SolbeNex.Threading;
using System;
using System.Collections.Generic;

namespace SolbeNex.Exchange.ActiveDirectory
{
    internal interface IActiveDirectoryResolver
    {
        AsyncOperation<IList<Uri>> GetMailboxResolveOperation(DirectoryServices.ActiveDirectoryUser user);
        AsyncOperation<AddressListContainer> GetFindAddressListOperation();
        AsyncOperation<string> GetDefaultSmtpDomainOperation();
    }
}

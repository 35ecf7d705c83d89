/*
 * Collects mailbox root URLs per domain, creating a mailbox hierarchy on first use and adding each
 * URL as a replica with its front-end flag.
 */
using System;

namespace SolbeNex.Exchange.ActiveDirectory
{
	public class MailboxHierarchyCollection
		: HierarchyCollection
	{
		public void AddDomainSpecificMailboxRoot(string domain, Uri url)
		{
			// The two-argument form records the server as not front end.
			AddDomainSpecificMailboxRoot(domain, url, false);
		}

		public void AddDomainSpecificMailboxRoot(string domain, Uri url, bool isFrontendServer)
		{
			FolderHierarchy mh;
			if (!Contains(domain))
			{
				mh = new MailboxHierarchy(domain);
				Add(mh);
			}
			else
			{
				mh = this[domain];
			}

			mh.Replicates.Add(url, isFrontendServer, null);
		}
	}
}

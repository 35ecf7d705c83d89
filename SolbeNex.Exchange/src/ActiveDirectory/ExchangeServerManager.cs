/*
 * Loads an Exchange server object from the directory as an asynchronous operation that produces an
 * ExchangeServer. The iterator asks for the four attributes that ExchangeServer reads, refreshes
 * the item as a nested operation and then inspects its outcome. A missing object becomes a mailbox
 * address resolution exception, and other directory errors are thrown again.
 */
using System.Collections.Generic;
using System.DirectoryServices.Protocols;

using SolbeNex.Exchange.Properties;
using SolbeNex.Threading;
using SolbeNex.Data;
using SolbeNex.DirectoryServices;

namespace SolbeNex.Exchange.ActiveDirectory
{
	internal class ExchangeServerManager
	{
		private readonly SolbeNex.DirectoryServices.Connection _Connection;

		public ExchangeServerManager(SolbeNex.DirectoryServices.Connection connection)
		{
			_Connection = connection;
		}

		public AsyncOperation<ExchangeServer> GetGetExchangeServerOperation(string ldapPath)
		{
			return new AsyncOperation<ExchangeServer>(GetExchangeServerInternal(ldapPath, _Connection), null);
		}

		private static IEnumerable<OperationAction> GetExchangeServerInternal(string ldapPath, SolbeNex.DirectoryServices.Connection connection)
		{
			SolbeNex.DirectoryServices.Item item = new SolbeNex.DirectoryServices.Item(ldapPath, connection);
			item.PropertiesToLoad.Add(WellknownProperties.ExchangeServer.NetworkAddress);
			item.PropertiesToLoad.Add(WellknownProperties.ExchangeServer.VersionNumber);
			item.PropertiesToLoad.Add(WellknownProperties.ExchangeServer.ServerRole);
			item.PropertiesToLoad.Add(WellknownProperties.Common.CanonicalName);
			AsyncOperation operation = item.GetRefreshOperation();
			// The nested operation is given this exception type, and the lines after it check for
			// a failed status and cast its error to that type.
			yield return new NestedOperation(operation, typeof(DirectoryOperationException));
			if(operation.OperationStatus == OperationStatus.Failed)
			{
				DirectoryOperationException ex = (DirectoryOperationException)operation.Error;
				if(ex.Response.ResultCode == ResultCode.NoSuchObject)
				{
					throw new MailboxUrlResolutionFailedException(Resources.MailboxAddressResolutionFailedException, ex);
				}
				// Any other result code is thrown again as it is.
				throw ex;
			}
			// Produced only after a successful refresh, so the server wraps an item whose
			// requested attributes have been loaded.
			yield return new OperationResult<ExchangeServer>(new ExchangeServer(item));
		}
	}
}

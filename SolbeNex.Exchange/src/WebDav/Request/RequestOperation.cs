/*
 * An asynchronous operation that runs a sequence of request actions and yields a Response, with
 * timeouts passed on to its parent operation.
 */
using System.Collections.Generic;
using SolbeNex.Threading;
using System.Xml.Serialization;
using SolbeNex.DirectoryServices;


namespace SolbeNex.Exchange.WebDav.Request
{
  public class RequestOperation : AsyncOperation<RequestStatus, Response>
  {
    public RequestOperation(IEnumerable<OperationAction> operation)
      :
      base(operation)
    {
      this.PropagateTimeoutToParentOperation = true;
    }
  }
}

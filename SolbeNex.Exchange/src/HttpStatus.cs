/*
 * Parses an HTTP status line into a status code and a reason phrase, and turns the code into the
 * exception the library throws for a failed request. 401 and 404 get their own exception types,
 * and every other code becomes an InvalidOperationException that names the code.
 */
using System;
using System.Net;
using System.Globalization;
using SolbeNex.Data;

namespace SolbeNex.Exchange
{
  public class HttpStatus
  {
    private HttpStatusCode _StatusCode;
    private string _Status;

    public string Status
    {
      get
      {
        return this._Status;
      }
    }

    public HttpStatusCode StatusCode
    {
      get
      {
        return this._StatusCode;
      }
    }

    public HttpStatus(string status)
    {
      if(string.IsNullOrEmpty(status))
      {
        throw new ArgumentNullException("status");
      }

      // The limit of three keeps spaces inside the reason phrase: "HTTP/1.1 404 Not Found" splits
      // into "HTTP/1.1", "404" and "Not Found". A line with fewer than three parts throws
      // IndexOutOfRangeException, and a non-numeric code throws FormatException.
      string[] tokens = status.Split(new char[] { ' ' }, 3);
      this._StatusCode = (HttpStatusCode)int.Parse(tokens[1], CultureInfo.InvariantCulture);
      this._Status = tokens[2];
    }

    /// <summary>
    /// Returns the enum name, such as "NotFound", not the reason phrase held in Status.
    /// </summary>
    public override string ToString()
    {
      return this.StatusCode.ToString();
    }

    internal Exception GetException()
    {
      switch(this.StatusCode)
      {
        case HttpStatusCode.Unauthorized:
          return new UnauthorizedAccessException(Properties.Resources.AccessDenied);
        case HttpStatusCode.NotFound:
          return new PropertyNotFoundException(Properties.Resources.PropertyNotFound);
        default:
          return new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.InvalidStatusCode, this.StatusCode));
      }
    }
  }
}

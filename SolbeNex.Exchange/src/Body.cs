/*
 * Wraps an Item and exposes two string properties on it, a plain-text body and an HTML body. Each
 * getter and setter passes one fixed MAPI proptag schema URI to the item's property accessors, so
 * the Body holds no state of its own.
 */
using SolbeNex.Exchange.WebDav;

namespace SolbeNex.Exchange
{
  public class Body
  {
    private Item _Item;

    public string TextContent
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return this._Item.GetPropertyValue<string>("http://schemas.microsoft.com/mapi/proptag/x1000001f");
      }
      [System.Diagnostics.DebuggerStepThrough]
      set
      {
        this._Item.SetPropertyValue("http://schemas.microsoft.com/mapi/proptag/x1000001f", value);
      }
    }

    public string HtmlContent
    {
      [System.Diagnostics.DebuggerStepThrough]
      get
      {
        return this._Item.GetPropertyValue<string>("http://schemas.microsoft.com/mapi/proptag/x1013001f");
      }
      [System.Diagnostics.DebuggerStepThrough]
      set
      {
        this._Item.SetPropertyValue("http://schemas.microsoft.com/mapi/proptag/x1013001f", value);
      }
    }

    /// <summary>
    /// Only code in the same assembly can construct a Body, and every read and write goes through
    /// the item passed here.
    /// </summary>
    internal Body(Item item)
    {
      this._Item = item;
    }
  }
}

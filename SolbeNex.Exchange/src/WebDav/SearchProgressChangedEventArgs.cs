/*
 * Event data for search progress, carrying the range just processed and the items found in it.
 * Setting Cancel, inherited from CancelEventArgs, lets a handler ask for the search to stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolbeNex.Exchange.WebDav
{
  public class SearchProgressChangedEventArgs : CancelEventArgs
  {
    private IList<SimpleItem> _Items;
    private Range _Range;

    public Range Range
    {
      get
      {
        return this._Range;
      }
    }

    public IList<SimpleItem> Items
    {
      get
      {
        return this._Items;
      }
    }

    public SearchProgressChangedEventArgs(Range range, IEnumerable<SimpleItem> items)
    {
      // Copies the items into a read-only list, so later changes to the source don't affect the
      // event; a null sequence throws ArgumentNullException.
      this._Items = new List<SimpleItem>(items).AsReadOnly();
      this._Range = range;
    }
  }
}

/*
 * Reads typed property values from a WebDav item's property collection, addressed either by one
 * full name or by namespace plus local name. Get forms unwrap the found property's Value, while
 * Try forms return false on a miss.
 */
namespace SolbeNex.Exchange
{
	public class PropertyWrapper
	{
		public static T GetProperty<T>(SolbeNex.Exchange.WebDav.ItemBase item, string fullQualifedName)
		{
			return item.Properties.GetProperty<T>(fullQualifedName).Value;
		}

		public static T GetProperty<T>(SolbeNex.Exchange.WebDav.ItemBase item, string ns, string localName)
		{
			return item.Properties.GetProperty<T>(ns, localName).Value;
		}

		public static bool TryGetProperty<T>(SolbeNex.Exchange.WebDav.ItemBase item, string fullQualifedName, out T val)
		{
			Property<T> p;
			if(item.Properties.TryGetProperty<T>(fullQualifedName, out p))
			{
				val = p.Value;
				return true;
			}
			// A miss leaves val as default(T), such as 0 for int, so callers must check the
			// returned bool.
			val = default(T);
			return false;
		}
		
		public static bool TryGetProperty<T>(SolbeNex.Exchange.WebDav.ItemBase item, string ns, string localName, out T val)
		{
			Property<T> p;
			if(item.Properties.TryGetProperty<T>(ns, localName, out p))
			{
				val = p.Value;
				return true;
			}
			val = default(T);
			return false;
		}
	}
}

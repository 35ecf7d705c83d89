using System.Collections.ObjectModel;

namespace SolbeNex.Exchange.ActiveDirectory
{
	/// <summary>
	/// A collection of <see cref="AddressList"/> objects.
	/// </summary>
	public class AddressListCollection : Collection<AddressList>
	{
	}
}

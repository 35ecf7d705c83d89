/*
 * Turns EWS item and folder id objects into strings through their ToString methods.
 */
using Microsoft.Exchange.WebServices;

namespace SolbeNex.Exchange.ExchangeWebServices
{
	static class IdSerializer
	{
		public static string ConvertToString(BaseItemIdType id)
		{
			return id.ToString();
		}

		public static string ConvertToString(BaseFolderIdType id)
		{
			return id.ToString();
		}
	}
}

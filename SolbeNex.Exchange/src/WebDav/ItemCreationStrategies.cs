/*
 * Bundles three item strategies (open existing, create existing, create new) into one holder whose
 * fields are fixed at construction; the constructor stores each argument as given, and the
 * read-only properties return them unchanged.
 */
using SolbeNex.Threading;

namespace SolbeNex.Exchange.WebDav
{
	internal class ItemCreationStrategies
	{
		private readonly OpenExistingItemStrategy _OpenExistingItem;
		private readonly CreateExistingItemStrategy _CreateExistingItem;
		private readonly CreateNewItemStrategy _CreateNewItem;

		public OpenExistingItemStrategy OpenExistingItem
		{
			get { return _OpenExistingItem; }
		}

		public CreateExistingItemStrategy CreateExistingItem
		{
			get { return _CreateExistingItem; }
		}

		public CreateNewItemStrategy CreateNewItem
		{
			get { return _CreateNewItem; }
		}

		public ItemCreationStrategies(OpenExistingItemStrategy openExistingItem, CreateExistingItemStrategy createExistingItem, CreateNewItemStrategy createNewItem)
		{
			_OpenExistingItem = openExistingItem;
			_CreateExistingItem = createExistingItem;
			_CreateNewItem = createNewItem;
		}
	}
}

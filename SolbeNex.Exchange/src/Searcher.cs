/*
 * Wraps a search whose data and operations live in an ISearcher implementation.
 */
using System;
using SolbeNex.Exchange.Extensibility;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a search for items below a folder.
	/// </summary>
	public class Searcher
	{
		private readonly EntityInterfaces.ISearcher _Implementation;

		internal EntityInterfaces.ISearcher Implementation
		{
			get { return _Implementation; }
		}

		public Searcher(EntityInterfaces.ISearcher implementation)
		{
			if (implementation == null)
				throw new ArgumentNullException("implementation");

			_Implementation = implementation;
		}

		/// <summary>
		/// Adds an item class to look for with the current and future searches.
		/// </summary>
		/// <typeparam name="ItemType">The type of the item, such as <see cref="ContactItem"/>.</typeparam>
		public void AddItemClass<ItemType>() where ItemType : Item
		{
			_Implementation.AddItemClass(EntityProvider.GetEntityImplementationType<ItemType>(_Implementation.Connection));
		}
	}
}

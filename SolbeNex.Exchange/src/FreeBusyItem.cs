using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolbeNex.Exchange.Extensibility;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Represents a public free/busy folder item that holds the free/busy information of a mailbox.
	/// </summary>
	public class FreeBusyItem
	{
		private readonly EntityInterfaces.IFreeBusyItem _Implementation;

		/// <summary>
		/// Initializes a new instance of the <see cref="FreeBusyItem"/> class using the specified id and connection.
		/// </summary>
        public FreeBusyItem(string id, Connection connection)
		{
			_Implementation = EntityProvider.GetEntityImplementation<EntityInterfaces.IFreeBusyItem>(id, connection);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FreeBusyItem"/> class with the specified implementation pointer.
		/// </summary>
		/// <param name="implementation">IFreeBusyItem object</param>
        public FreeBusyItem(EntityInterfaces.IFreeBusyItem implementation)
		{
			_Implementation = implementation;
		}

        /// <summary>
        /// Loads and refreshes the contents of the entity from its source.
        /// </summary>
        public void Refresh()
        {
            _Implementation.Refresh();
        }

        /// <summary>
        /// Loads and refreshes the contents of the entity from its source asynchronously.
        /// </summary>
        public void RefreshAsync()
        {
            _Implementation.RefreshAsync();
        }

        /// <summary>
        /// Gets an asynchronous operation that loads and refreshes the contents of the entity from its source.
        /// </summary>
        /// <returns>The asynchronous operation object that performs the task</returns>
        public AsyncOperation GetRefreshOperation()
        {
            return _Implementation.GetRefreshOperation();
        }

		/// <summary>
		/// Gets the start date of the publication period covered by this free/busy data.
		/// </summary>
		public DateTime PublishStart
		{
			get { return _Implementation.PublishStart; }
		}

		/// <summary>
		/// Gets the end date of the publication period covered by this free/busy data.
		/// </summary>
		public DateTime PublishEnd
		{
			get { return _Implementation.PublishEnd; }
		}

		/// <summary>
		/// Gets the free/busy information for the specified date.
		/// </summary>
		/// <param name="date">The date, for which to retrieve the free/busy information.</param>
		public FreeBusyStatus GetAvailability(DateTime date)
		{
			return _Implementation.GetAvailability(date);
		}

		/// <summary>
		/// Gets the free/busy information for the specified period.
		/// </summary>
		/// <param name="startDate">Start date</param>
		/// <param name="endDate">End date</param>
		/// <param name="interval">The time span to use as an interval.</param>
		public IEnumerable<FreeBusyStatus> GetAvailability(DateTime startDate, DateTime endDate, TimeSpan interval)
		{
			return _Implementation.GetAvailability(startDate, endDate, interval);
		}

        /// <summary>
        /// Occurs when an asynchronous refresh operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler RefreshCompleted
        {
            add { _Implementation.RefreshCompleted += value; }
            remove { _Implementation.RefreshCompleted -= value; }
        }
	}
}

/*
 * Creates the implementation of an entity interface for the access method of a connection: the
 * WebDAV or the Exchange Web Services classes, and for contacts and groups the Active Directory
 * classes, which serve both. It wraps implementations in the public classes of this assembly and
 * unwraps public classes and interfaces to the implementation classes of one access method.
 * A mailbox opened without an id is the mailbox of the connection's user: with Exchange Web
 * Services its root folder, with WebDAV the first URL the directory resolves for the user, read
 * at once so that its default folders are known.
 */
using System;
using System.Collections.Generic;
using System.Net;

using SolbeNex.DirectoryServices;
using SolbeNex.Exchange.EntityInterfaces;
using SolbeNex.Threading;

namespace SolbeNex.Exchange.Extensibility
{
	public static class EntityProvider
	{
		private static readonly Dictionary<AccessMethod, Dictionary<Type, ImplementationCreationStrategy>> _CreationStrategies = new Dictionary<AccessMethod, Dictionary<Type, ImplementationCreationStrategy>>();
		private static readonly Dictionary<AccessMethod, Dictionary<Type, Type>> _ImplementationTypes = new Dictionary<AccessMethod, Dictionary<Type, Type>>();

		static EntityProvider()
		{
			foreach (AccessMethod accessMethod in Enum.GetValues(typeof(AccessMethod)))
			{
				_CreationStrategies.Add(accessMethod, new Dictionary<Type, ImplementationCreationStrategy>());
				_ImplementationTypes.Add(accessMethod, new Dictionary<Type, Type>());
				Register<IContact>(accessMethod, (name, connection) => new ActiveDirectory.Contact(name, connection));
				Register<IGroup>(accessMethod, (name, connection) => new ActiveDirectory.Group(name, connection));
			}

			Register<IFolder>(AccessMethod.WebDav, (id, connection) => new WebDav.Folder(id, connection));
			Register<IMailbox>(AccessMethod.WebDav, OpenWebDavMailbox);
			Register<IItem>(AccessMethod.WebDav, OpenWebDavItem);
			Register<IMessageItem>(AccessMethod.WebDav, (id, connection) => new WebDav.MessageItem(id, connection));
			Register<ICalendarItem>(AccessMethod.WebDav, (id, connection) => new WebDav.CalendarItem(id, connection));
			Register<IContactItem>(AccessMethod.WebDav, (id, connection) => new WebDav.ContactItem(id, connection));
			Register<IDistributionList>(AccessMethod.WebDav, (id, connection) => new WebDav.DistributionList(id, connection));
			Register<IMeetingCancellationItem>(AccessMethod.WebDav, (id, connection) => new WebDav.MeetingCancellationItem(id, connection));
			Register<IFreeBusyItem>(AccessMethod.WebDav, (id, connection) => new WebDav.FreeBusyItem(id, connection));
			Register<IItemCollection>(AccessMethod.WebDav, (path, connection) => ((IFolder)new WebDav.Folder(path, connection)).Items);

			Register<IFolder>(AccessMethod.WebServices, (id, connection) => new ExchangeWebServices.Folder(id, connection));
			Register<IMailbox>(AccessMethod.WebServices, (id, connection) => new ExchangeWebServices.Mailbox(id, connection));
			Register<IItem>(AccessMethod.WebServices, (id, connection) => new ExchangeWebServices.Item(id, connection));
			Register<IMessageItem>(AccessMethod.WebServices, (id, connection) => new ExchangeWebServices.MessageItem(id, connection));
			Register<ICalendarItem>(AccessMethod.WebServices, (id, connection) => new ExchangeWebServices.CalendarItem(id, connection));
			Register<IContactItem>(AccessMethod.WebServices, (id, connection) => new ExchangeWebServices.ContactItem(id, connection));
			Register<IItemCollection>(AccessMethod.WebServices, (path, connection) => ((IFolder)new ExchangeWebServices.Folder(path, connection)).Items);

			Map<Item, WebDav.Item>(AccessMethod.WebDav);
			Map<MessageItem, WebDav.MessageItem>(AccessMethod.WebDav);
			Map<CalendarItem, WebDav.CalendarItem>(AccessMethod.WebDav);
			Map<ContactItem, WebDav.ContactItem>(AccessMethod.WebDav);
			Map<DistributionList, WebDav.DistributionList>(AccessMethod.WebDav);
			Map<MeetingCancellationItem, WebDav.MeetingCancellationItem>(AccessMethod.WebDav);

			Map<Item, ExchangeWebServices.Item>(AccessMethod.WebServices);
			Map<MessageItem, ExchangeWebServices.MessageItem>(AccessMethod.WebServices);
			Map<CalendarItem, ExchangeWebServices.CalendarItem>(AccessMethod.WebServices);
			Map<ContactItem, ExchangeWebServices.ContactItem>(AccessMethod.WebServices);
		}

		private static void Register<T>(AccessMethod accessMethod, ImplementationCreationStrategy strategy)
		{
			_CreationStrategies[accessMethod][typeof(T)] = strategy;
		}

		private static void Map<TWrapper, TImplementation>(AccessMethod accessMethod)
		{
			_ImplementationTypes[accessMethod][typeof(TWrapper)] = typeof(TImplementation);
		}

		/// <summary>
		/// Creates the implementation of <typeparamref name="T"/> for the entity with the specified id
		/// (a URL, a path, an Exchange Web Services id or a directory name) and the connection's access method.
		/// </summary>
		/// <exception cref="NotSupportedException">The access method has no implementation of <typeparamref name="T"/>.</exception>
		public static T GetEntityImplementation<T>(string id, Connection connection) where T : class
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			ImplementationCreationStrategy strategy;
			if (!_CreationStrategies[connection.AccessMethod].TryGetValue(typeof(T), out strategy))
				throw new NotSupportedException(string.Format("The access method {0} has no implementation of {1}.", connection.AccessMethod, typeof(T).Name));

			object result = strategy(id, connection);
			T implementation = result as T;
			if (implementation == null)
				throw new InvalidCreationStrategyResultException(string.Format("The creation of {0} returned {1}.", typeof(T).Name, result == null ? "null" : result.GetType().FullName));
			return implementation;
		}

		/// <summary>
		/// Creates the directory implementation of a contact or a group from a name of the kind the hint tells.
		/// </summary>
		public static T GetEntityImplementation<T>(Connection connection, string name, NameHint nameHint) where T : class
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (typeof(T) == typeof(IContact))
				return (T)(object)new ActiveDirectory.Contact(name, nameHint, connection);
			if (typeof(T) == typeof(IGroup))
				return (T)(object)new ActiveDirectory.Group(name, nameHint, connection);
			throw new NotSupportedException(string.Format("{0} cannot be found by a name hint.", typeof(T).Name));
		}

		/// <summary>
		/// Wraps an implementation in the public class of its most specific entity interface; null
		/// stays null and any other object, such as an <see cref="EmailAddress"/>, is returned as it is.
		/// </summary>
		public static object GetWrapperForImplementation(object implementation)
		{
			if (implementation is IMailbox mailbox)
				return new Mailbox(mailbox);
			if (implementation is IFolder folder)
				return new Folder(folder);
			if (implementation is IMeetingCancellationItem meetingCancellation)
				return new MeetingCancellationItem(meetingCancellation);
			if (implementation is IMeetingMessageItem meetingMessage)
				return new MeetingMessageItem(meetingMessage);
			if (implementation is IMessageItem message)
				return new MessageItem(message);
			if (implementation is ICalendarItem calendarItem)
				return new CalendarItem(calendarItem);
			if (implementation is IContactItem contactItem)
				return new ContactItem(contactItem);
			if (implementation is IDistributionList distributionList)
				return new DistributionList(distributionList);
			if (implementation is IItem item)
				return new Item(item);
			if (implementation is IItemCollection items)
				return new ItemCollection(items);
			if (implementation is IFreeBusyItem freeBusyItem)
				return new FreeBusyItem(freeBusyItem);
			if (implementation is IContact contact)
				return new Contact(contact);
			if (implementation is IGroup group)
				return new Group(group);
			if (implementation is IUser user)
				return new User(user);
			if (implementation is ISearcher searcher)
				return new Searcher(searcher);
			return implementation;
		}

		public static TWrapper GetWrapperForImplementation<TWrapper>(object implementation) where TWrapper : class
		{
			return (TWrapper)GetWrapperForImplementation(implementation);
		}

		/// <summary>
		/// Gets the implementation class of the connection's access method for a public item class;
		/// any other type is returned as it is.
		/// </summary>
		public static Type GetEntityImplementationType<TWrapper>(Connection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			Type result;
			return _ImplementationTypes[connection.AccessMethod].TryGetValue(typeof(TWrapper), out result) ? result : typeof(TWrapper);
		}

		/// <summary>
		/// Gets the implementation class behind an entity interface or a public class.
		/// </summary>
		/// <exception cref="InvalidCastException">The entity is not implemented by <typeparamref name="T"/>, for example because it belongs to another access method.</exception>
		public static T Unwrap<T>(object entity) where T : class
		{
			if (entity is Folder folder)
				entity = folder.Implementation;
			else if (entity is Item item)
				entity = item.Implementation;
			return (T)entity;
		}

		private static object OpenWebDavMailbox(string id, Connection connection)
		{
			WebDav.Mailbox mailbox;
			if (id != null)
			{
				mailbox = new WebDav.Mailbox(id, connection);
				mailbox.Refresh();
				return mailbox;
			}

			NetworkCredential credential = connection.Credential;
			string userName = credential == null || string.IsNullOrEmpty(credential.UserName) ? System.Environment.UserName : credential.UserName;
			AsyncOperation<IList<Uri>> operation = connection.ActiveDirectoryResolver.GetMailboxResolveOperation(new ActiveDirectoryUser(userName, connection.ActiveDirectoryConnection));
			operation.RunSynchronously();
			mailbox = new WebDav.Mailbox(operation.Result[0], connection);
			mailbox.Refresh();
			return mailbox;
		}

		private static object OpenWebDavItem(string id, Connection connection)
		{
			// The message class decides the item class, so it is read before the item is built.
			WebDav.SimpleItem item = new WebDav.SimpleItem(id, connection, new List<SolbeNex.Data.IPropertyDefinition>(WebDav.Item.CoreProperties).ToArray());
			item.Refresh();
			return WebDav.Item.Create(item);
		}
	}
}

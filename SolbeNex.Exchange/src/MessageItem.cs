/*
 * Wraps one mail message around a replaceable IMessageItem implementation. Every property reads or
 * writes through the Implementation property, which creates the implementation lazily, and so do
 * the three send methods. A new implementation comes in through the
 * IMessageItem constructor or through SetImplementation. Both store it in the field first and then
 * call WireEvents, which subscribes to the implementation's SendCompleted and raises this object's
 * SendCompleted with this object as sender. CreateImplementation gets a message-typed
 * implementation from the entity provider for an id and connection.
 */
using System;
using System.Collections.Generic;
using SolbeNex.Threading;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;
using SolbeNex.Exchange.EntityInterfaces;
using System.ComponentModel;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// Klasse, die ein MessageItem auf dem Exchange-Server repräsentiert.
	/// </summary>
	/// <remarks>
	/// Reply / Forward mit aktuellem EWS nicht unterstützt (Einfach im <see cref="Folder"/>.<see cref="EntityCollection{T}.Insert(Item)"/> name MessageA einen MessageB)
	/// <code language="cs">
	///  	foreach ( MessageItem item in f.Items )
	///		{
	///			item.Load();
	///			if ( item.Subject.IndexOf("sharing") != -1 )
	///			{
	///				MessageItem item2 = f.Items.Insert(item);
	///				item2.ToRecipients.Add("recipient@mail.example");
	///				item2.Send();
	///			}
	///		}
	/// </code>
	/// </remarks>
	public class MessageItem : Item
	{
		#region Fields and properties
		/// <summary>
		/// Message-typed reference to the implementation; the property below hides the base class's
		/// Implementation to expose this richer interface.
		/// </summary>
		private IMessageItem _Implementation;
		
		/// <inheritdoc />
		public new IMessageItem Implementation
		{
			get
			{
				// While the field is null, InitializeImplementation is called before the field is
				// read, so later reads return whatever that call left in it.
				if ( _Implementation == null ) InitializeImplementation();
				return _Implementation;
			}
		}

		#endregion


		#region Ctors
		/// <summary>
		/// Erstellt eine neue Instanz der Klasse <see cref="MessageItem"/>.
		/// </summary>
		public MessageItem( string id, Connection connection ) : base(id, connection)
		{
		}
		
		/// <summary>
		/// Sends the message.
		/// </summary>
		/// <param name="saveInSentItems">Indicates if the message should be saved in the sent items folder.</param>
		/// <exception cref="NotInitializedException">Message is not initialized.</exception>
		/// <exception cref="ArgumentException">The spezified ID was not found.</exception>
		/// <remarks>
		/// If <paramref name="saveInSentItems"/> is true the item is saved in SentItems folder.
		/// Otherwise the Item is only sended to the recepients.
		/// </remarks>
		public void Send( bool saveInSentItems )
		{
			// Passes saveInSentItems unchanged to the stored implementation; any exception comes
			// from that call.
			Implementation.Send(saveInSentItems);

		} //Send
		

		/// <summary>
		/// Sends the message asychronously.
		/// </summary>
		/// <param name="saveInSentItems">Indicates if the message should be saved in the sent items folder.</param>
		/// <exception cref="NotInitializedException">Message is not initialized.</exception>
		/// <exception cref="ArgumentException">The spezified ID was not found.</exception>
		/// <remarks>
		/// If <paramref name="saveInSentItems"/> is true the item is saved in SentItems folder.
		/// Otherwise the Item is only sended to the recepients.
		/// </remarks>
		public void SendAsync( bool saveInSentItems )
		{
			// Passes the flag to the implementation; handlers on this object's SendCompleted
			// receive the implementation's SendCompleted events, relayed by WireEvents.
			Implementation.SendAsync(saveInSentItems);
		}


		/// <summary>
		/// Creates an asynchronous operation for sendig this item. Not all providers support this method!
		/// </summary>
		/// <returns>An asynchronous operation.</returns>
		/// <exception cref="NotInitializedException">Message is not initialized.</exception>
		/// <exception cref="ArgumentException">The spezified ID was not found.</exception>
		/// <exception cref="NotSupportedException">The current provider does not support this method.</exception>
		/// <remarks>
		/// If <paramref name="saveInSentItems"/> is true the item is saved in SentItems folder.
		/// Otherwise the Item is only sended to the recepients.
		/// </remarks>
		public AsyncOperation GetSendOperation( bool saveInSentItems )
		{
			// Returns the implementation's AsyncOperation as it is; this class neither wraps it
			// nor attaches anything to it.
			return Implementation.GetSendOperation(saveInSentItems);
		}


		/// <summary>
		/// Beim versenden einer Mail.
		/// </summary>
		public event AsyncCompletedEventHandler SendCompleted;

		#endregion

		#region More Implementation

		/// <summary>
		/// Builds the wrapper around an existing implementation and keeps the typed reference here,
		/// so events and properties use the object handed to the base.
		/// </summary>
		public MessageItem(IMessageItem implementation) : base(implementation)
		{
			_Implementation = implementation;
			// Must come after the assignment above, because WireEvents subscribes through the
			// field and would throw on null.
			WireEvents();
		}

		public Nullable<bool> IsRead
		{
			get
			{
				return Implementation.IsRead;
			}
			set
			{
				Implementation.IsRead = value;
			}
		}
		
		
		/// <summary>
		/// Replaces the implementation; the typed field is updated before the base class stores it,
		/// the event wiring after.
		/// </summary>
		protected override void SetImplementation(IItem implementation)
		{
			// The cast throws InvalidCastException for an IItem that does not implement
			// IMessageItem, before the field or the base changes.
			_Implementation = (IMessageItem)implementation;
			base.SetImplementation(implementation);
			WireEvents();
		}


		protected override void WireEvents()
		{
			base.WireEvents();
			// Relays each SendCompleted of the implementation through OnSendCompleted, so
			// subscribers see this MessageItem as sender and not the implementation.
			_Implementation.SendCompleted += delegate( object sender, AsyncCompletedEventArgs e ) 
				{ 
					OnSendCompleted(e); 
				};
		}


		private void OnSendCompleted(AsyncCompletedEventArgs e)
		{
			// With no subscribers the event is null and the notification is dropped.
			if ( SendCompleted != null ) SendCompleted(this, e);
		}
				

		protected override IItem CreateImplementation(String id, Connection connection)
		{
			// Asks the provider for an IMessageItem rather than a plain IItem, which matches the
			// cast in SetImplementation.
			return Extensibility.EntityProvider.GetEntityImplementation<IMessageItem>(id, connection);
		} //CreateImplementation

		#endregion

		#region Properties

		/// <summary>
		/// Holt oder setzt die E-Mail-Adresse des Absenders.
		/// </summary>
		public EmailAddress Sender
        {
			get
            {
				return Implementation.Sender;
            }
			set
            {
				Implementation.Sender = value;
            }
        }


		/// <summary>
		/// Holt die Liste der Empfänger.
		/// </summary>
		public IList<EmailAddress> ToRecipients
        {
			get
            {
				// Returns the implementation's list itself, with no copy and no setter here, so
				// recipients can only be changed through that list's own methods.
				return Implementation.ToRecipients;
            }
        }


		/// <summary>
		/// Holt die Liste der CC-Empfänger.
		/// </summary>
		public IList<EmailAddress> CCRecipients
        {
			get
            {
				return Implementation.CcRecipients;
            }
        }


		/// <summary>
		/// Holt die Liste der BCC-Empfänger.
		/// </summary>
		public IList<EmailAddress> BccRecipients
        {
			get
            {
				return Implementation.BccRecipients;
            }
        }


		/// <summary>
		/// Holt oder setzt, ob eine Lesebestätigung angefordert wird.
		/// </summary>
		public Nullable<bool> IsReadReceiptRequested
		{
			get
			{
				// A null value passes through unchanged in both directions; no default is put in
				// its place.
				return Implementation.IsReadReceiptRequested;
			}
			set
			{
				Implementation.IsReadReceiptRequested = value;
			}
		}


		/// <summary>
		/// Holt oder setzt, ob eine Zustellbestätigung angefordert wird.
		/// </summary>
		public Nullable<bool> IsDeliveryReceiptRequested
		{
			get
			{
				return Implementation.IsDeliveryReceiptRequested;
			}
			set
			{
				Implementation.IsDeliveryReceiptRequested = value;
			}
		}


		/// <summary>
		/// Holt den Conversation-Index.
		/// </summary>
		public Byte[] ConversationIndex
		{
			get
			{
				// The byte array from the implementation is handed back as it is, with no copy
				// made here.
				return Implementation.ConversationIndex;
			}
		}


		/// <summary>
		/// Gets or sets the conversation topic.
		/// </summary>
		/// <value>The conversation topic.</value>
		public string ConversationTopic
		{
			get
			{
				return Implementation.ConversationTopic;
			}
			set
			{
				Implementation.ConversationTopic = value;
			}
		}


		/// <summary>
		/// Gets or sets from.
		/// </summary>
		/// <value>From.</value>
		public EmailAddress From
		{
			get
			{
				return Implementation.From;
			}
			set
			{
				Implementation.From = value;
			}
		}


		/// <summary>
		/// Gets or sets the internet message id.
		/// </summary>
		/// <value>The internet message id.</value>
		public string InternetMessageId
		{
			get
			{
				return Implementation.InternetMessageId;
			}
			set
			{
				Implementation.InternetMessageId = value;
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether this instance is response requested.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is response requested; otherwise, <c>false</c>.
		/// </value>
		public Nullable<bool> IsResponseRequested
		{
			get
			{
				return Implementation.IsResponseRequested;
			}
			set
			{
				Implementation.IsResponseRequested = value;
			}
		}


		/// <summary>
		/// Gets or sets the references.
		/// </summary>
		/// <value>The references.</value>
		public string References
		{
			get
			{
				return Implementation.References;
			}
			set
			{
				Implementation.References = value;
			}
		}


		/// <summary>
		/// Gets the reply to.
		/// </summary>
		/// <value>The reply to.</value>
		public IList<EmailAddress> ReplyTo
		{
			get
			{
				return Implementation.ReplyTo;
			}
		}


		/// <summary>
		/// Gets the level of the spam confidence.
		/// </summary>
		/// <value>The level of the spam confidence.</value>
		public Nullable<int> SpamConfidenceLevel
		{
			get
			{
				// Read-only here; a null from the implementation passes through unchanged.
				return Implementation.SpamConfidenceLevel;
			}
		}

		#endregion
	}
}

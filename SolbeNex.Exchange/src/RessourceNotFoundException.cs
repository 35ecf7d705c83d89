/*
 * Exception for a resource that could not be found, carrying the resource's Uri in Address.
 * Address is serialized as a string under the key "Address": GetObjectData writes it, or null when
 * it is unset, and the private serialization constructor reads it back into a Uri.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SolbeNex.Exchange
{
	/// <summary>
	/// CLS-compliant Exception, thrown when a ressource was not found.
	/// </summary>
	[Serializable()]
	public sealed class RessourceNotFoundException : System.Exception
	{
		#region Fields and properties
		
		/// <summary>
		/// Stays null when one of the constructors without an address is used.
		/// </summary>
		private Uri _Address;

		
		/// <summary>
		/// Holt oder setzt die Adresse der Ressource.
		/// </summary>
		public Uri Address
		{
			get
			{
				return _Address;
			}
			set
			{
				_Address = value;
			}
		}	
		
		#endregion


		/// <summary>
		/// Erstellt eine neue Instanz der Klasse <see cref="RessourceNotFoundException"/>.
		/// </summary>
		/// <param name="message">Meldung.</param>
		/// <param name="address">Ressourcenadresse.</param>
		public RessourceNotFoundException(string message, Uri address)
			: base(message)
		{
			_Address = address;
		}
		

		/// <summary>
		/// Erstellt eine neue Instanz der Klasse <see cref="RessourceNotFoundException"/>.
		/// </summary>
		/// <param name="message">Meldung.</param>
		/// <param name="address">Ressourcenadresse.</param>
		/// <param name="innerException">Ursprungsexception.</param>
		public RessourceNotFoundException(string message, Uri address, Exception innerException)
			: base(message, innerException)
		{
			_Address = address;
		}


		/// <summary>
		/// Erstellt eine neue Instanz der Klasse <see cref="RessourceNotFoundException"/>.
		/// </summary>
		public RessourceNotFoundException()
			: base()
		{
		}


		/// <summary>
		/// Erstellt eine neue Instanz der Klasse <see cref="RessourceNotFoundException"/>.
		/// </summary>
		/// <param name="message">Meldung.</param>
		public RessourceNotFoundException(string message)
			: base(message)
		{
		}


		/// <summary>
		/// Erstellt eine neue Instanz der Klasse <see cref="RessourceNotFoundException"/>.
		/// </summary>
		/// <param name="message">Meldung.</param>
		/// <param name="innerException">Ursprungsexception.</param>
		public RessourceNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}


		private RessourceNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// GetString expects the "Address" entry that GetObjectData writes; data without that
			// entry makes it throw SerializationException.
			string strAddress = info.GetString("Address");
			// A null or empty string leaves Address null, so an unset address still comes back as
			// null after serializing and deserializing.
			if ( string.IsNullOrEmpty(strAddress) == false ) _Address = new Uri(strAddress);
		}


		/// <summary>
		/// Only callers granted the serialization formatter permission may link to this override.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Checked before the base call, so a null info fails with this parameter name.
			if ( info == null ) throw new ArgumentNullException("info");
			
			base.GetObjectData(info, context);
			// Stored with an explicit string type, so a null Address becomes a null string entry,
			// which the constructor above turns back into a null Address.
			info.AddValue("Address", this.Address == null ? null : this.Address.ToString(), typeof(string));
		}
		
	} //RessourceNotFound
} //Namespace SolbeNex.Exchange

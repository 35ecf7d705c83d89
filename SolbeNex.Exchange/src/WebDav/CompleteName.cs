using System;
using System.Globalization;

namespace SolbeNex.Exchange.WebDav
{
	/// <summary>
	/// Represents the name of a person.
	/// </summary>
	class CompleteName : SolbeNex.Exchange.CompleteName
	{
		private readonly ContactItem _Contact;

		/// <summary>
		/// Initializes a new instance of the CompleteName class.
		/// </summary>
		/// <param name="contact">The <see cref="T:SolbeNex.Exchange.WebDav.ContactItem" /> to load the name from.</param>
		public CompleteName(ContactItem contact)
		{
			if(contact == null)
			{
				throw new ArgumentNullException("contact");
			}
			_Contact = contact;
		}

		/// <summary>
		/// Gets or sets the phonetic last name of the person.
		/// </summary>
		/// <value>The phonetic last name of the contact.</value>
		public override string YomiLastName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.YomiLastName);	}
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.YomiLastName, value); }
		}

		/// <summary>
		/// Gets or sets the phonetic first name of the person.
		/// </summary>
		/// <value>The phonetic first name of the contact.</value>
		public override string YomiFirstName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.YomiFirstName);	}
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.YomiFirstName, value); }
		}

		/// <summary>
		/// Gets or sets the nickname of the person.
		/// </summary>
		/// <value>The nickname of the contact.</value>
		public override string NickName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.NickName);	}
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.NickName, value); }
		}

		/// <summary>
		/// Gets or sets the display name, computed by other properties in the object.
		/// </summary>
		/// <value>The display name of the contact.</value>
		public override string FullName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.DisplayName);	}
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.DisplayName, value); }
		}

		/// <summary>
		/// Gets or sets the initials of the person.
		/// </summary>
		/// <value>The initials of the contact.</value>
		public override string Initials
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.Initials);	}
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.Initials, value); }
		}

		/// <summary>
		/// Gets or sets the generation suffix of the person.
		/// </summary>
		/// <value>The suffix of the contact.</value>
		public override string Suffix
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.Generation);	}
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.Generation, value); }
		}

		/// <summary>
		/// Gets or sets the surname, or family name, of the person.
		/// </summary>
		/// <value>The surname, or family name, of the contact.</value>
		public override string LastName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.Surname); }
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.Surname, value); }
		}

		/// <summary>
		/// Gets or sets the middle name of the person.
		/// </summary>
		/// <value>The middle name of the contact.</value>
		public override string MiddleName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.MiddleName); }
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.MiddleName, value); }
		}

		/// <summary>
		/// Gets or sets the first, or given, name of the person.
		/// </summary>
		/// <value>The first, or given, name of the contact.</value>
		public override string FirstName
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.GivenName); }
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.GivenName, value); }
		}

		/// <summary>
		/// Gets or sets the title of the person.
		/// </summary>
		/// <value>The title of the contact.</value>
		public override string Title
		{
			get { return _Contact.Properties.GetPropertyValue<string>(WellknownProperties.Contact.Prefix); }
			set { _Contact.Properties.SetPropertyValue<string>(WellknownProperties.Contact.Prefix, value); }
		}

		/// <summary>
		/// Returns a <see cref="T:System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="T:System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0} {1} {2} {3} {4}", Title, FirstName, MiddleName, LastName, Suffix);
		}
	}
}

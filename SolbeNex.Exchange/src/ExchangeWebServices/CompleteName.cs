/*
 * Wraps an Exchange Web Services CompleteNameType behind the Exchange.CompleteName base class.
 * Every getter reads straight from the wrapped store. Every setter writes into the store and then
 * calls PersistChanges, which records the whole store in the shared modification collection under
 * the contactsCompleteName field.
 */
namespace SolbeNex.Exchange.ExchangeWebServices
{
	class CompleteName : Exchange.CompleteName
	{
		/// <summary>
		/// Shared with the owning contact, so changes recorded here reach whatever later reads that
		/// collection.
		/// </summary>
		private readonly PropertyModificationCollection _Modifications;

		/// <summary>
		/// Starts as a fresh, empty CompleteNameType until Store is replaced.
		/// </summary>
		private Microsoft.Exchange.WebServices.CompleteNameType _Store = new Microsoft.Exchange.WebServices.CompleteNameType();

		public CompleteName(
			PropertyModificationCollection modifications)
		{
			_Modifications = modifications;
		}

		public Microsoft.Exchange.WebServices.CompleteNameType Store
		{
			get { return _Store; }
			// Replacing the store records no modification; only the name-part setters call
			// PersistChanges.
			set { _Store = value; }
		}

		public override string YomiLastName
		{
			get { return _Store.YomiLastName; }
			set
			{
				_Store.YomiLastName = value;
				PersistChanges();
			}
		}

		public override string YomiFirstName
		{
			get { return _Store.YomiFirstName; }
			set
			{
				_Store.YomiFirstName = value;
				PersistChanges();
			}
		}

		public override string NickName
		{
			get { return _Store.Nickname; }
			set
			{
				_Store.Nickname = value;
				PersistChanges();
			}
		}

		public override string FullName
		{
			get { return _Store.FullName; }
			set
			{
				_Store.FullName = value;
				PersistChanges();
			}
		}

		public override string Initials
		{
			get { return _Store.Initials; }
			set
			{
				_Store.Initials = value;
				PersistChanges();
			}
		}

		public override string Suffix
		{
			get { return _Store.Suffix; }
			set
			{
				_Store.Suffix = value;
				PersistChanges();
			}
		}

		public override string LastName
		{
			get { return _Store.LastName; }
			set
			{
				_Store.LastName = value;
				PersistChanges();
			}
		}

		public override string MiddleName
		{
			get { return _Store.MiddleName; }
			set
			{
				_Store.MiddleName = value;
				PersistChanges();
			}
		}

		public override string FirstName
		{
			get { return _Store.FirstName; }
			set
			{
				_Store.FirstName = value;
				PersistChanges();
			}
		}

		public override string Title
		{
			get { return _Store.Title; }
			set
			{
				_Store.Title = value;
				PersistChanges();
			}
		}

		private void PersistChanges()
		{
			// Passes the entire _Store rather than just the changed part, keyed by
			// nameof(Exchange.CompleteName), so each setter call repeats the registration with the
			// same object.
			_Modifications.Set<Microsoft.Exchange.WebServices.ContactItemType>(
				nameof(Exchange.CompleteName),
				true,
				_Store,
				Microsoft.Exchange.WebServices.UnindexedFieldURIType.contactsCompleteName);
		}
	}
}

/*
 * Defines the three errors the directory classes raise: an identity that matches several objects,
 * an object loaded with the wrong class for its category, and a user with no manager. All three
 * derive from Exception and carry the Serializable attribute with a serialization constructor that
 * only forwards to the base class. AmbiguousIdentityException is sealed, has a private
 * serialization constructor, and can also carry the list of principals that matched.
 * InvalidObjectCategoryException and ManagerNotSpecifiedException stay open for subclassing, with
 * protected serialization constructors and the usual message and inner-exception overloads.
 * ActiveDirectoryUser.GetManagerItem throws ManagerNotSpecifiedException when the Manager string
 * is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Represents the exception thrown when an identity expression maps to more than one Active Directory object.
    /// </summary>
    [Serializable]
    public sealed class AmbiguousIdentityException : Exception
    {
        /// <summary>
        /// Only the message-and-principals constructor and the Principals setter assign this field,
        /// so an exception built with any other constructor reports null here until a caller sets
        /// it.
        /// </summary>
        private IList<ActiveDirectoryPrincipal> _Principals;

        /// <summary>
        /// Initializes a new instance of the <see cref="AmbiguousIdentityException"/> class.
        /// </summary>
        public AmbiguousIdentityException() { }

        /// <summary>
        /// Gets the list of items that matches the ambiguous identity.
        /// </summary>
        public IList<ActiveDirectoryPrincipal> Principals
        {
            // The getter returns the stored list reference itself, so anyone holding it sees later
            // changes made through that same list.
            get { return _Principals; }
            // The setter accepts null and replaces the list wholesale; it does not merge with or
            // copy from the earlier value.
            set { _Principals = value; }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="AmbiguousIdentityException"/> with a provided message.
        /// </summary>
        /// <param name="message">The message that will be returned to the caller.</param>
        public AmbiguousIdentityException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of <see cref="AmbiguousIdentityException"/> with the resolved principals matching the unambigiuous identifier.
        /// </summary>
        /// <param name="message">A message that will be retrieved to the caller.</param>
        /// <param name="principals">A list of principals that match the ambiguous identifier.</param>
        public AmbiguousIdentityException(string message, IList<ActiveDirectoryPrincipal> principals) : base(message)
        {
            // The principals argument is stored as given, without a null check or a copy, and the
            // message goes to the base Exception.
            _Principals = principals;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="AmbiguousIdentityException"/> with a provided message and
        /// a reference to the exception that was the root cause of this exception.
        /// </summary>
        /// <param name="message">The message that will be returned to the caller.</param>
        /// <param name="innerException">A reference to the exception that cause the current exception.</param>
        public AmbiguousIdentityException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmbiguousIdentityException"/> class.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        private AmbiguousIdentityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// <para>This exception is thrown when an invalid class was used for an Active Directory object.</para>
    /// <para>Use the correct class to manage the object-category attribute and verify your query.</para>
    /// </summary>
    [Serializable]
    public class InvalidObjectCategoryException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="InvalidObjectCategoryException"/> class.</summary>
        public InvalidObjectCategoryException()
        { }

        /// <summary>Initializes a new instance of the <see cref="InvalidObjectCategoryException"/> class.</summary>
        public InvalidObjectCategoryException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="InvalidObjectCategoryException"/> class.</summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="inner">The actual exception why the function failed.</param>
        public InvalidObjectCategoryException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>Initializes a new instance of the <see cref="InvalidObjectCategoryException"/> class for serialization.</summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected InvalidObjectCategoryException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        { }

    }

    /// <summary>
    /// <para>This exception is thrown when a user has no specified manager.</para>
    /// <para>You have to check <see cref="ActiveDirectoryUser.Manager"/> for NULL or catch this exception each time when retrieving an <see cref="ActiveDirectoryUser"/> object by using <see cref="ActiveDirectoryUser.GetManagerItem()"/>.</para>
    /// </summary>
    [Serializable]
    public class ManagerNotSpecifiedException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="ManagerNotSpecifiedException"/> class.</summary>
        public ManagerNotSpecifiedException()
        { }

        /// <summary>Initializes a new instance of the <see cref="ManagerNotSpecifiedException"/> class.</summary>
        public ManagerNotSpecifiedException(string message)
            : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ManagerNotSpecifiedException"/> class.</summary>
        /// <param name="message">A message that describes the error.</param>
        /// <param name="inner">The actual exception why the method failed.</param>
        public ManagerNotSpecifiedException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>Initializes a new instance of the <see cref="ManagerNotSpecifiedException"/> class for serialization.</summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected ManagerNotSpecifiedException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        { }

    }
}

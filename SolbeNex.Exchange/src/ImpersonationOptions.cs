using System.Security.Principal;

namespace SolbeNex.Exchange
{
    /// <summary>
    /// Provides options for the client to configure the impersonation the client uses to
    /// manipulate the user's mailbox.
    /// </summary>
    public class ImpersonationOptions
    {
        private SecurityIdentifier _SecurityIdentifier;

        private string _PrimarySmtpAddress;

        private string _PrincipalName;

        /// <summary>
        /// Gets or sets the security identifier of the user to represent in client 
        /// requests.
        /// </summary>
        public SecurityIdentifier SecurityIdentifier
        {
            get { return _SecurityIdentifier; }
            set { _SecurityIdentifier = value; }
        }

        /// <summary>
        /// Gets or sets the primary SMTP address of the user to represent in client
        /// requests.
        /// </summary>
        public string PrimarySmtpAddress
        {
            get { return _PrimarySmtpAddress; }
            set { _PrimarySmtpAddress = value; }
        }

        /// <summary>
        /// Gets or sets the principal name of the user to represent in client requests.
        /// </summary>
        public string PrincipalName
        {
            get { return _PrincipalName; }
            set { _PrincipalName = value; }
        }

        /// <summary>
        /// Resets the impersonation configured in the properties SecurityIdentifier,
        /// PrimarySmtpAddress and PrincipalName.
        /// </summary>
        public void Reset()
        {
            _SecurityIdentifier = null;
            _PrimarySmtpAddress = null;
            _PrincipalName = null;
        }
    }
}

/*
 * Holds the username, password and authentication type used to log on to the server. All three can
 * be changed after construction through their properties.
 */
namespace SolbeNex.Exchange
{

    /// <summary>Use this class to authenticate on Exchange with username and password.</summary>
    public class Credential
    {
        private string _Username;


        private string _Password;


        private AuthenticationType _AuthenticationType;


        public string Username
        {
            get { return _Username; }
            // The setter stores the value as given, so unlike the constructor it does not turn
            // null into an empty string.
            set { _Username = value; }
        }


        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }


        public AuthenticationType AuthenticationType
        {
            get { return _AuthenticationType; }
            set { _AuthenticationType = value; }
        }

        /// <summary>
        /// The parameterless form yields an empty username and password and NTLM authentication.
        /// </summary>
        public Credential() : this(null, null, AuthenticationType.Ntlm) { }

        /// <summary>Initializes a new instance of the Credential class with the username, password and authentication type specified.</summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <param name="authenticationType">Inner authentication type</param>
        public Credential(string username, string password, AuthenticationType authenticationType)
        {
            _Username = (username ?? "");
            _Password = (password ?? "");
            _AuthenticationType = authenticationType;
        }
    }
}

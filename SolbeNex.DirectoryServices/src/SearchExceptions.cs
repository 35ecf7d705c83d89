using System;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// The exception thrown when a search for an item returned no entry.
    /// </summary>
    [Serializable]
    public class SearchRequestFailedException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="SearchRequestFailedException"/> class.</summary>
        /// <param name="message">A message that describes the error.</param>
        public SearchRequestFailedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The exception thrown when a search is continued with a search token that holds no cookie.
    /// </summary>
    [Serializable]
    public class InvalidSearchTokenSpecifiedException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="InvalidSearchTokenSpecifiedException"/> class.</summary>
        /// <param name="message">A message that describes the error.</param>
        public InvalidSearchTokenSpecifiedException(string message)
            : base(message)
        {
        }
    }
}

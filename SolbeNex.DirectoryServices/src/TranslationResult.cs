using System.Diagnostics;

namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// The translation of one name by a <see cref="Translator"/>.
    /// </summary>
    public class TranslationResult
    {
        private readonly TranslationStatus _Status;
        private readonly string _OriginalName;
        private readonly string _TranslatedName;
        private readonly string _Domain;

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslationResult"/> class.
        /// </summary>
        /// <param name="status">The result of the translation.</param>
        /// <param name="originalName">The name that was translated.</param>
        /// <param name="translatedName">The name in the output format, or null.</param>
        /// <param name="domain">The DNS name of the domain holding the object, or null.</param>
        public TranslationResult(TranslationStatus status, string originalName, string translatedName, string domain)
        {
            this._Status = status;
            this._OriginalName = originalName;
            this._TranslatedName = translatedName;
            this._Domain = domain;
        }

        /// <summary>
        /// Gets the result of the translation.
        /// </summary>
        public TranslationStatus Status
        {
            [DebuggerStepThrough]
            get { return this._Status; }
        }

        /// <summary>
        /// Gets the name that was translated.
        /// </summary>
        public string OriginalName
        {
            [DebuggerStepThrough]
            get { return this._OriginalName; }
        }

        /// <summary>
        /// Gets the name in the output format; null when the translation failed.
        /// </summary>
        public string TranslatedName
        {
            [DebuggerStepThrough]
            get { return this._TranslatedName; }
        }

        /// <summary>
        /// Gets the DNS name of the domain holding the object.
        /// </summary>
        public string Domain
        {
            [DebuggerStepThrough]
            get { return this._Domain; }
        }
    }
}

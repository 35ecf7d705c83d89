namespace SolbeNex.Exchange.WebDav
{
    using SolbeNex.Data;

    /// <summary>
    /// The result of a PROPPATCH: the permanent url the server reported, and a status for each
    /// property that was sent.
    /// </summary>
    public class PropPatchResult
    {
        private readonly string _PermanentUrl;
        private readonly PropertyCollection _PropertyStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropPatchResult"/> class.
        /// </summary>
        /// <param name="permanentUrl">The permanent url from the MS-Exchange-Permanent-URL header, or null.</param>
        /// <param name="propertyStatus">The properties of the response, each with its status.</param>
        public PropPatchResult(string permanentUrl, PropertyCollection propertyStatus)
        {
            _PermanentUrl = permanentUrl;
            _PropertyStatus = propertyStatus;
        }

        /// <summary>
        /// Gets the permanent url of the resource, or null.
        /// </summary>
        public string PermanentUrl
        {
            get { return _PermanentUrl; }
        }

        /// <summary>
        /// Gets the properties of the response; each one's <see cref="Property.Status"/> tells whether it was saved.
        /// </summary>
        public PropertyCollection PropertyStatus
        {
            get { return _PropertyStatus; }
        }
    }
}

namespace SolbeNex.Exchange.WebDav
{
    using System;
    using System.Collections.Generic;

    using SolbeNex.Data;

    /// <summary>
    /// A resource of a multistatus response: its address and its properties.
    /// </summary>
    public class PropertyContainer
    {
        /// <summary>
        /// Gets or sets the address of the resource.
        /// </summary>
        public Uri Address { get; set; }

        /// <summary>
        /// Gets or sets the properties of the resource.
        /// </summary>
        public IEnumerable<Property> Properties { get; set; }
    }
}

/*
 * Base type for a named server property. The full name is split into namespace and local name at
 * the last slash, colon or hash, and the class tracks a change flag and a load status that starts
 * as Ok. Subclasses override Load, SaveTo and IsPropertyValueNull, and the static helpers write an
 * XML start element for a property name.
 */
namespace SolbeNex.Exchange
{
    using System;
    using System.Xml;
    using System.Xml.XPath;

    public class Property
    {
        string _Namespace;
        bool _HasChanged;
        string _Name;
        PropertyStatus _Status;

        public PropertyStatus Status { get { return _Status; } internal set { _Status = value; } }

        public override string ToString()
        {
            return this.FullQualifiedName;
        }

        public bool HasChanged { get { return _HasChanged; } }

        public string Namespace { get { return _Namespace; } }

        public string Name { get { return _Name; } }

        public string FullQualifiedName { get { return this._Namespace + this._Name; } }

        Property()
        {
            _Status = PropertyStatus.Ok;
        }

        protected internal Property(string ns, string localName)
            : this()
        {
            _Namespace = ns;
            _Name = localName;
        }

        protected internal Property(string fullQualifiedName)
            : this()
        {
            ParsePropertyName(fullQualifiedName, out _Namespace, out _Name);
        }

        public static void ParsePropertyName(string fullQualifiedName, out string ns, out string localName)
        {
            if (string.IsNullOrEmpty(fullQualifiedName))
            {
                throw new ArgumentNullException("fullQualifiedName");
            }
            // LastIndexOfAny gives -1 when no separator exists, so the split index becomes 0 and
            // the whole name is the local name; for "DAV:displayname" the index is 4, giving
            // "DAV:" and "displayname".
            int num = Math.Max(fullQualifiedName.LastIndexOfAny(new Char[] { '/', ':', '#' }) + 1, 0);
            ns = fullQualifiedName.Substring(0, num);
            localName = fullQualifiedName.Substring(num);
        }

        internal virtual void Load(XPathNavigator navigator) { }

        internal void SetChanged()
        {
            _HasChanged = Convert.ToBoolean(true);
        }

        internal void ResetChanged()
        {
            _HasChanged = Convert.ToBoolean(false);
        }

        internal virtual void SaveTo(XmlWriter writer) { }

        internal virtual bool IsPropertyValueNull()
        {
            return Convert.ToBoolean(false);
        }

        internal static void WriteEncodedStartElementForPropertyName(XmlWriter writer, Property property)
        {
            WriteEncodedStartElementForPropertyName(writer, property.FullQualifiedName);
        }

        internal static void WriteEncodedStartElementForPropertyName(XmlWriter writer, string propertyName)
        {
            string local;
            string ns;
            Property.ParsePropertyName(propertyName, out ns, out local);
            // A local name starting with the digit 0 is not a valid XML element name, so the
            // leading 0 is dropped, the fixed text is prepended, and the element is written with
            // prefix a in the same namespace.
            if (local.StartsWith("0"))
            {
                writer.WriteStartElement("a", "null__________________" + local.Substring(1), ns);
            }
            else
            {
                writer.WriteStartElement(local, ns);
            }
        }
    }

}

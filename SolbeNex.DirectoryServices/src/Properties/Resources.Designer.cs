namespace SolbeNex.DirectoryServices.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Dieses Natives-Resource-Wrapperklasse wurde automatisch von der SafeDevelop.RGreatEx.Resources.ResxGenerator's-Klasse durch eine Werkzeug wie ResGen oder Visual Studio generiert.
    // Um ein Mitglied hinzuzufügen oder zu entfernen, bearbeiten Sie die ResGen- Datei und starten Sie der ResGen.exe oder Visual Studio neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("SafeDevelop.RGreatEx.Resources.ResxGenerator", "1.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SolbeNex.DirectoryServices.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified name is not unique within the forest..
        /// </summary>
        internal static string AmbiguousIdentityException_TheSpecifiedNameIsNotUniqueWithinTheForest {
            get {
                return ResourceManager.GetString("AmbiguousIdentityException_TheSpecifiedNameIsNotUniqueWithinTheForest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation of an identity reference failed for reference ({0})..
        /// </summary>
        internal static string IdentityNotMappedExceptionTranslationFailed {
            get {
                return ResourceManager.GetString("IdentityNotMappedExceptionTranslationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InvalidFilterTypeException.
        /// </summary>
        internal static string InvalidFilterTypeException {
            get {
                return ResourceManager.GetString("InvalidFilterTypeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified DirectoryEntryConfiguration object is not bound to a base store..
        /// </summary>
        internal static string NotInitializedException_NotBoundToBaseItem {
            get {
                return ResourceManager.GetString("NotInitializedException_NotBoundToBaseItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified hint type is invalid for the name ({0})..
        /// </summary>
        internal static string NotSupportedException_InvalidNameHint {
            get {
                return ResourceManager.GetString("NotSupportedException_InvalidNameHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translation of an identity reference failed for reference ({0})..
        /// </summary>
        internal static string IdentityNotMappedExceptionTranslationFailedFormat(object arg0) {
            string resourceFormat = ResourceManager.GetString("IdentityNotMappedExceptionTranslationFailed", resourceCulture);
            return string.Format(resourceCulture, resourceFormat, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified hint type is invalid for the name ({0})..
        /// </summary>
        internal static string NotSupportedException_InvalidNameHintFormat(object arg0) {
            string resourceFormat = ResourceManager.GetString("NotSupportedException_InvalidNameHint", resourceCulture);
            return string.Format(resourceCulture, resourceFormat, arg0);
        }
    }
}

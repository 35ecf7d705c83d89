namespace SolbeNex.Exchange.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        private Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SolbeNex.Exchange.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Access denied.
        /// </summary>
        internal static string AccessDenied {
            get {
                return ResourceManager.GetString("AccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The destination folder has no id; save it first.
        /// </summary>
        internal static string ArgumentException_DestinationFolderIdNull {
            get {
                return ResourceManager.GetString("ArgumentException_DestinationFolderIdNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The start date must not be later than the end date.
        /// </summary>
        internal static string ArgumentException_StartDateGreaterEndDate {
            get {
                return ResourceManager.GetString("ArgumentException_StartDateGreaterEndDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Active Directory settings cannot be changed once the directory connection has been created.
        /// </summary>
        internal static string CannotChangeADSettings {
            get {
                return ResourceManager.GetString("CannotChangeADSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No default Exchange server is set, so no URL can be built for the path {0}.
        /// </summary>
        internal static string DefaultExchangeServerNotSpecifiedExceptionCannotConstructPath {
            get {
                return ResourceManager.GetString("DefaultExchangeServerNotSpecifiedExceptionCannotConstructPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The default folder is not accessible.
        /// </summary>
        internal static string Default_FolderNotAccessibleException_DefaultMessage {
            get {
                return ResourceManager.GetString("Default_FolderNotAccessibleException_DefaultMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The form-based authentication failed.
        /// </summary>
        internal static string FormBasedAuthenticationFailed {
            get {
                return ResourceManager.GetString("FormBasedAuthenticationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The instance has not been initialized; refresh it first.
        /// </summary>
        internal static string InstanceNotInitializedException {
            get {
                return ResourceManager.GetString("InstanceNotInitializedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The specified file name is invalid.
        /// </summary>
        internal static string InvalidFilenameSpecified {
            get {
                return ResourceManager.GetString("InvalidFilenameSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The destination folder must be a WebDAV folder.
        /// </summary>
        internal static string InvalidOperationExceptionDestinationFolderMustWebDavFolder {
            get {
                return ResourceManager.GetString("InvalidOperationExceptionDestinationFolderMustWebDavFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A folder that has not been saved cannot be deleted.
        /// </summary>
        internal static string InvalidOperationException_CannotDeleteNewFolder {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotDeleteNewFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This operation is not possible on an item that has not been saved.
        /// </summary>
        internal static string InvalidOperationException_CannotDeleteNewItem {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotDeleteNewItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The date range is too large; it may span at most 732 days.
        /// </summary>
        internal static string InvalidOperationException_DateRangeToLarge {
            get {
                return ResourceManager.GetString("InvalidOperationException_DateRangeToLarge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The folder has not been saved yet and has no id.
        /// </summary>
        internal static string InvalidOperationException_DestinationFolderIdNull {
            get {
                return ResourceManager.GetString("InvalidOperationException_DestinationFolderIdNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An item that has not been saved cannot be refreshed.
        /// </summary>
        internal static string InvalidOperationException_RefreshOnNewItem {
            get {
                return ResourceManager.GetString("InvalidOperationException_RefreshOnNewItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The output stream is not writable.
        /// </summary>
        internal static string InvalidOperation_OutputStreamNotWritable {
            get {
                return ResourceManager.GetString("InvalidOperation_OutputStreamNotWritable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The request to {0} with the method {1} is invalid.
        /// </summary>
        internal static string InvalidRequestExceptionRequestInvalidForAddressAndMethod {
            get {
                return ResourceManager.GetString("InvalidRequestExceptionRequestInvalidForAddressAndMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected HTTP status code {0}.
        /// </summary>
        internal static string InvalidStatusCode {
            get {
                return ResourceManager.GetString("InvalidStatusCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subscriptions support only the depths Shallow and OneLevel.
        /// </summary>
        internal static string InvalidSubscriptionDepth {
            get {
                return ResourceManager.GetString("InvalidSubscriptionDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The address of the mailbox could not be resolved.
        /// </summary>
        internal static string MailboxAddressResolutionFailedException {
            get {
                return ResourceManager.GetString("MailboxAddressResolutionFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The expression type {0} is not supported.
        /// </summary>
        internal static string NotImplementedException_UnsupportedExpressionType {
            get {
                return ResourceManager.GetString("NotImplementedException_UnsupportedExpressionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The attachment type {0} is not supported.
        /// </summary>
        internal static string NotSupportedException_InvalidAttachmentType {
            get {
                return ResourceManager.GetString("NotSupportedException_InvalidAttachmentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recurrence pattern type {0} is not supported.
        /// </summary>
        internal static string NotSupportedException_InvalidRecurrencePattern {
            get {
                return ResourceManager.GetString("NotSupportedException_InvalidRecurrencePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recurrence range type {0} is not supported.
        /// </summary>
        internal static string NotSupportedException_InvalidRecurrenceRangeType {
            get {
                return ResourceManager.GetString("NotSupportedException_InvalidRecurrenceRangeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The regeneration type {0} is not supported.
        /// </summary>
        internal static string NotSupportedException_InvalidRegeneratingRecurrencePatternType {
            get {
                return ResourceManager.GetString("NotSupportedException_InvalidRegeneratingRecurrencePatternType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The item type {0} is not registered.
        /// </summary>
        internal static string NotSupportedException_InvalidTargetType {
            get {
                return ResourceManager.GetString("NotSupportedException_InvalidTargetType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The comparison operator {0} is not supported.
        /// </summary>
        internal static string NotSupportedException_UnsupportedOperator {
            get {
                return ResourceManager.GetString("NotSupportedException_UnsupportedOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The operator {0} is not supported.
        /// </summary>
        internal static string OperatorNotSupportedException {
            get {
                return ResourceManager.GetString("OperatorNotSupportedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The requested property was not found.
        /// </summary>
        internal static string PropertyNotFound {
            get {
                return ResourceManager.GetString("PropertyNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The resource {0} was not found.
        /// </summary>
        internal static string ResourceNotFoundException {
            get {
                return ResourceManager.GetString("ResourceNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An extended property in the request is invalid.
        /// </summary>
        internal static string ResponseMessage_InvalidExtendedPropertyDescription {
            get {
                return ResourceManager.GetString("ResponseMessage_InvalidExtendedPropertyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No TCP/IP address was found for the server {0}.
        /// </summary>
        internal static string ServerTcpIpAddressNotFoundException {
            get {
                return ResourceManager.GetString("ServerTcpIpAddressNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The setting cannot be changed while subscriptions are active.
        /// </summary>
        internal static string SubscriptionManagerHasActiveSubriptions {
            get {
                return ResourceManager.GetString("SubscriptionManagerHasActiveSubriptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The construct {0} is not supported by this formatter.
        /// </summary>
        internal static string TheConstructIsNotSupportedByThisFormatter {
            get {
                return ResourceManager.GetString("TheConstructIsNotSupportedByThisFormatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access to the resource {0} was denied.
        /// </summary>
        internal static string UnauthorizedAccessExceptionAccessWasDeniedToResource {
            get {
                return ResourceManager.GetString("UnauthorizedAccessExceptionAccessWasDeniedToResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Affected properties: 
        /// </summary>
        internal static string WebServiceHelper_ResponseAffectedProperties {
            get {
                return ResourceManager.GetString("WebServiceHelper_ResponseAffectedProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Exchange Web Services call failed with the code {0}: {1}
        /// </summary>
        internal static string WebServiceInvocationFailedException_DefaultText {
            get {
                return ResourceManager.GetString("WebServiceInvocationFailedException_DefaultText", resourceCulture);
            }
        }
    }
}

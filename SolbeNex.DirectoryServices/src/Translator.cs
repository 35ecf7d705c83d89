/*
 * Translates account names in batches over a shared directory connection. The caller first sets
 * the input format, output format and flags through properties, then calls Translate. Translate
 * locks the connection's native lock while it calls DsCrackNames, copies the native result array
 * into managed structs and yields one TranslationResult per item. Because Translate is an
 * iterator, nothing runs until enumeration starts, and the native buffer is freed only when
 * enumeration finishes or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace SolbeNex.DirectoryServices
{
    /// <summary>
    /// Translates names between different name formats (only DC Accounts)
    /// </summary>
    public class Translator : IDisposable
    {
        /// <summary>
        /// Other users of the same Connection may share it, so Translate locks on its
        /// NativeConnectionLock for the native call.
        /// </summary>
        private Connection _Connection;
        private NameFormat _OutputFormat;
        private NameFormat _InputFormat;
        private TranslationFlags _TranslationFlags;


        /// <summary>
        /// Initializes a new instance of the <see cref="Translator"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <exception cref="System.ArgumentNullException">connection</exception>
        public Translator(Connection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            this._Connection = connection;
        }


        /// <summary>
        /// The connection being used by this <see cref="SolbeNex.DirectoryServices.Translator"/>.
        /// </summary>
        public Connection Connection
        {
            [DebuggerStepThrough]
            get { return this._Connection; }
            [DebuggerStepThrough]
            set { this._Connection = value; }
        }

        /// <summary>
        /// Defines the type of output names to convert to.
        /// </summary>
        [CLSCompliant(false)]
        public NameFormat OutputFormat
        {
            get { return this._OutputFormat; }
            set { this._OutputFormat = value; }
        }

        /// <summary>
        /// Defines the type of names that are passed.
        /// </summary>
        [CLSCompliant(false)]
        public NameFormat InputFormat
        {
            [DebuggerStepThrough]
            get { return this._InputFormat; }
            [DebuggerStepThrough]
            set { this._InputFormat = value; }
        }

        /// <summary>
        /// Additional options defining the translation process.
        /// </summary>
        public TranslationFlags TranslationFlags
        {
            [DebuggerStepThrough]
            get { return this._TranslationFlags; }
            [DebuggerStepThrough]
            set { this._TranslationFlags = value; }
        }

        /// <summary>
        /// Translates the specified names between the names formats.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>An array of the translated names corresponding to the input array in terms of the default directory partition(s)</returns>
        public IEnumerable<TranslationResult> Translate(IEnumerable<string> names)
        {
            // This overload is not an iterator, so the sequence is copied at call time and
            // enumerated exactly once before it is forwarded to the array overload.
            List<string> nameList = new List<string>();
            nameList.AddRange(names);
            return Translate(nameList.ToArray());
        }

        /// <summary>
        /// Translates the specified names between the names formats.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <returns>An array of the translated names corresponding to the input array in terms of the default directory partition(s)</returns>
        public IEnumerable<TranslationResult> Translate(params string[] names)
        {
            // Declared outside the try so that the finally block can see it; while it stays zero
            // there is no native buffer to free.
            IntPtr resultPointer = IntPtr.Zero;

            // These checks sit inside an iterator, so they throw on the first MoveNext, not when
            // Translate is called.
            if (names == null)
            {
                throw new ArgumentNullException("names", "names must not be null");
            }
            if (names.Length == 0)
            {
                throw new ArgumentException("At least one entry must be passed to this method", "names");
            }
            // SidOrSidHistory is allowed only as the input format, so it is refused here before
            // any native call is made.
            if (this.OutputFormat == NameFormat.SidOrSidHistory)
            {
                throw new NotSupportedException("The specified nameformat is not supported as the output format");
            }

            // Asks the runtime to prepare the finally block ahead of time, so the native buffer
            // can still be released under resource pressure.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // Only the native call is serialized; the result buffer belongs to this call
                // alone, so it is read outside the lock.
                lock (this._Connection.NativeConnectionLock)
                {
                    SafeNativeMethods.DsCrackNames(this.Connection.DirectoryConnection,
                                                   this.TranslationFlags,
                                                   this.InputFormat,
                                                   this.OutputFormat,
                                                   (uint)names.Length,
                                                   names,
                                                   out resultPointer);
                }

                // The buffer starts with a header holding Count and a pointer to a contiguous
                // array of result items.
                SafeNativeMethods.DS_NAME_RESULT nameResult = (SafeNativeMethods.DS_NAME_RESULT)Marshal.PtrToStructure(resultPointer, typeof(SafeNativeMethods.DS_NAME_RESULT));
                SafeNativeMethods.DS_NAME_RESULT_ITEM[] resultItems = new SafeNativeMethods.DS_NAME_RESULT_ITEM[nameResult.Count];
                IntPtr itemPointer = nameResult.Items;

                for (int i = 0; i < nameResult.Count; i++)
                {
                    resultItems[i] = (SafeNativeMethods.DS_NAME_RESULT_ITEM)Marshal.PtrToStructure(itemPointer, typeof(SafeNativeMethods.DS_NAME_RESULT_ITEM));
                    // Steps by the marshaled item size, for example with 24-byte items the third
                    // item starts at Items plus 48. ToInt64 keeps the arithmetic correct for
                    // 64-bit pointers.
                    itemPointer = (IntPtr)(itemPointer.ToInt64() + Marshal.SizeOf(resultItems[i]));
                }

                for (int i = 0; i < resultItems.Length; i++)
                {
                    // Item i pairs with names[i]; if more items come back than names were passed,
                    // the original name is null.
                    yield return new TranslationResult((TranslationStatus)resultItems[i].Status, (i < names.Length ? names[i] : null), resultItems[i].Name, resultItems[i].Domain);
                }
            }
            finally
            {
                // This runs when enumeration ends or the enumerator is disposed, as foreach does.
                // An abandoned, undisposed enumerator keeps the buffer allocated.
                if (resultPointer != IntPtr.Zero)
                {
                    SafeNativeMethods.DsFreeNameResult(resultPointer);
                }
            }
        }


        #region IDisposable Member

        /// <summary>
        /// Releases all resources used by this <see cref="SolbeNex.DirectoryServices.Translator"/>.
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) is empty here, so nothing is released unless a derived class overrides
            // it.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SolbeNex.DirectoryServices.Translator"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">If set to true the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed.</param>
        public virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}

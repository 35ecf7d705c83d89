/*
 * Tracing of a named component on top of System.Diagnostics.TraceSource: the source carries the
 * component's name, so listeners and the switch level are configured per component.
 * StartOperation traces the start of an operation and its disposal the stop.
 */
namespace SolbeNex.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Writes trace messages of a component.
    /// </summary>
    public class Trace
    {
        private readonly TraceSource _Source;

        /// <summary>
        /// Initializes a new instance of the <see cref="Trace"/> class.
        /// </summary>
        /// <param name="name">The name of the trace source.</param>
        public Trace(string name)
        {
            this._Source = new TraceSource(name);
        }

        /// <summary>
        /// Writes a verbose message.
        /// </summary>
        public void Verbose(string format, params object[] args)
        {
            this.Write(TraceEventType.Verbose, format, args);
        }

        /// <summary>
        /// Writes a warning.
        /// </summary>
        public void Warning(string format, params object[] args)
        {
            this.Write(TraceEventType.Warning, format, args);
        }

        /// <summary>
        /// Writes an error.
        /// </summary>
        public void Error(string format, params object[] args)
        {
            this.Write(TraceEventType.Error, format, args);
        }

        /// <summary>
        /// Traces the start of an operation; disposing the returned object traces its stop.
        /// </summary>
        public TraceOperation StartOperation(string format, params object[] args)
        {
            string name = Format(format, args);
            this._Source.TraceEvent(TraceEventType.Start, 0, name);
            return new TraceOperation(this._Source, name);
        }

        private void Write(TraceEventType eventType, string format, object[] args)
        {
            if (this._Source.Switch.ShouldTrace(eventType))
            {
                this._Source.TraceEvent(eventType, 0, Format(format, args));
            }
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }

    /// <summary>
    /// An operation started with <see cref="Trace.StartOperation"/>; disposing it traces its stop.
    /// </summary>
    public sealed class TraceOperation : IDisposable
    {
        private TraceSource _Source;
        private readonly string _Name;

        internal TraceOperation(TraceSource source, string name)
        {
            this._Source = source;
            this._Name = name;
        }

        /// <summary>
        /// Traces the stop of the operation.
        /// </summary>
        public void Dispose()
        {
            if (this._Source != null)
            {
                this._Source.TraceEvent(TraceEventType.Stop, 0, this._Name);
                this._Source = null;
            }
        }
    }
}

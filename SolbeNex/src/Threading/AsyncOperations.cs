namespace SolbeNex.Threading
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Creates common operations.
    /// </summary>
    public static class AsyncOperations
    {
        private const int BufferSize = 81920;

        /// <summary>
        /// Returns an operation that copies the rest of the source stream to the destination stream.
        /// </summary>
        public static AsyncOperation Copy(Stream source, Stream destination, object userState)
        {
            return Copy(source, destination, -1, userState);
        }

        /// <summary>
        /// Returns an operation that copies <paramref name="length"/> bytes, or the rest if the
        /// source ends before, of the source stream to the destination stream.
        /// </summary>
        public static AsyncOperation Copy(Stream source, Stream destination, long length, object userState)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            return new AsyncOperation(CopyInternal(source, destination, length), userState);
        }

        /// <summary>
        /// Returns a named operation, tracked by <paramref name="tracker"/>, that runs the specified
        /// operation nested.
        /// </summary>
        public static AsyncOperation WrapOperation(string name, AsyncOperation operation, AsyncOperationTracker tracker, bool allowMultipleInvocations = false, object userState = null)
        {
            return new AsyncOperation(name, WrapInternal(operation), tracker, allowMultipleInvocations, userState);
        }

        private static IEnumerable<OperationAction> CopyInternal(Stream source, Stream destination, long length)
        {
            byte[] buffer = new byte[BufferSize];
            while (length != 0)
            {
                Task<int> read = source.ReadAsync(buffer, 0, length < 0 ? buffer.Length : (int)Math.Min(buffer.Length, length));
                yield return OperationAction.WaitForAsyncResultCompletion(read);
                int count = read.GetAwaiter().GetResult();
                if (count == 0)
                {
                    yield break;
                }

                Task write = destination.WriteAsync(buffer, 0, count);
                yield return OperationAction.WaitForAsyncResultCompletion(write);
                write.GetAwaiter().GetResult();
                if (length > 0)
                {
                    length -= count;
                }
            }
        }

        private static IEnumerable<OperationAction> WrapInternal(AsyncOperation operation)
        {
            yield return new NestedOperation(operation);
        }
    }
}

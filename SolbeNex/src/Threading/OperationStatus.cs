namespace SolbeNex.Threading
{
    /// <summary>
    /// The status of an <see cref="AsyncOperation"/>.
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>The operation has not been started.</summary>
        NotStarted = 0,
        /// <summary>The operation is running.</summary>
        Running,
        /// <summary>The operation ran to its end.</summary>
        Succeeded,
        /// <summary>The operation ended with an error, see <see cref="AsyncOperation.Error"/>.</summary>
        Failed,
    }
}

namespace jalneLia.Utils
{
    /// <summary>
    /// Status of a connection profile
    /// </summary>
    public enum ProfileStatus
    {
        /// <summary>
        /// new profile
        /// </summary>
        NEW,
        /// <summary>
        /// modified profile
        /// </summary>
        MODIFIED,
        /// <summary>
        /// no profile
        /// </summary>
        NONE
    }
}

namespace DBACommon.Logic.Model
{
    public enum SessionState
    {
        /// <summary>
        /// Numeric values may be stored or sent, so keep them fixed.
        /// </summary>
        Connected = 0,
        Disconnected = 1,

        /// <summary>
        /// A session that the service did not report.
        /// </summary>
        Unknown = 2
    }
}

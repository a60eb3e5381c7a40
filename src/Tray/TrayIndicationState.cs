namespace Wcct.Tray
{
    /// <summary>
    /// State for Tray area balloon tip.
    /// </summary>
    public enum TrayIndicationState
    {
        /// <summary>
        /// Numeric values are kept stable because they are fixed explicitly.
        /// </summary>
        None = 0,

        Informed = 1,

        Warned = 2,

        Error = 3,
    }
}

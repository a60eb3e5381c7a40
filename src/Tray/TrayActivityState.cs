namespace Wcct.Tray
{
    /// <summary>
    /// Tray area state.
    /// </summary>
    public enum TrayActivityState
    {
        // The tray area does something, like connecting.
        Active = 1,

        // The tray area is idle, do nothing.
        Idle = 0
    }
}

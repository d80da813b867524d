namespace SydaRex.Util.Utils
{
    /// <summary>
    /// Values follow the ExitWindowsEx flag constants of the Windows API and must keep these exact
    /// numbers.
    /// </summary>
    public enum WinOSExitFlags
    {
        EWX_LOGOFF = 0x00000000,
        EWX_POWEROFF = 0x00000008,
        EWX_REBOOT = 0x00000002,
        EWX_SHUTDOWN = 0x00000001,
    };
}

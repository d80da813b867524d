namespace SydaRex.Util.Utils
{
    /// <summary>
    /// Values are Windows build numbers, compared against Environment.OSVersion build by
    /// OperatingSystemExtensions.
    /// </summary>
    public enum OSVersions
    {
        RS3 = 16299,
        RS4 = 17134,
        RS5_1809 = 17763,
        Version19H1 = 18362,
        Version21H2 = 21390,
        Windows11 = 22000,
    }
}

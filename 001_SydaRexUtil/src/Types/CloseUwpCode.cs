namespace SydaRex.Util.Types
{
    /// <summary>
    /// Value of the close request; both listeners shut the app down only for this marker (0xEFEF).
    /// </summary>
    public enum CloseUwpCode
    {
        VERIFY_CODE = 61423,
    }
}

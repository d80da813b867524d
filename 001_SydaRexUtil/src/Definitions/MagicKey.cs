namespace SydaRex.Util.Definitions
{
    /// <summary>
    /// Constant strings shared by the service and app servers.
    /// </summary>
    public class MagicKey
    {
        public const string KeyForSvcSrv = "SVC_SERVER_KEY_PLACEHOLDER";
        public const string KeyForAppSrv = "APP_SERVER_KEY_PLACEHOLDER";
    }
}

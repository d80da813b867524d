namespace SydaRex.Util.Model
{
    /// <summary>
    /// Value of the app's request to the service that restarts the audio service.
    /// </summary>
    public enum AudioParamReqType
    {
        AUDIOSVC_RESET = 1,
    }
}

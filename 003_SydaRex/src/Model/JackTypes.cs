namespace SydaRex.Model
{
    /// <summary>
    /// Location field (bits 16-21) of the driver's packed pin configuration; JackModel keeps the
    /// number as the driver gives it.
    /// </summary>
    public enum JackGeoLoc
    {
    }

    /// <summary>
    /// Colour field (bits 8-11) of the driver's packed pin configuration.
    /// </summary>
    public enum JackColors
    {
    }

    /// <summary>
    /// Device field (bits 24-27) of the driver's packed pin configuration.
    /// </summary>
    public enum DTJackType
    {
        HeadPhoneJack,
        RearHeadPhoneJack,
        MicophoneJack,
        RearMicophone,
        LineIN,
        LineOut,
        FrontSpeakers,
        RearSpeakers,
        RearSpeakersSecond,
        RearSpeakersThird,
    }
}

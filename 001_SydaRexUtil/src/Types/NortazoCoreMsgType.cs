namespace SydaRex.Util.Types
{
    // Append to the end
    // New one member : _Nortazo_xxx_Msg,
    // Member for process mmsg notification
    public enum NortazoCoreMsgType
    {
        // Unknown Type
        _Nortazo_UnknownType,

        // ---- Control panel start ----
        _Nortazo_Active_Main_Wnd_Msg,
        // ---- Control panel end ----

        // ---- Customer Type comunication start ----
        _Nortazo_Jack_Status_Changed_Msg,
        _Nortazo_Jack_Type_Changed_Msg,

        _Nortazo_VolumeMute_HP_Changed_Msg,
        _Nortazo_VolumeMute_REARHP_Changed_Msg,
        _Nortazo_VolumeMute_SPK_Changed_Msg,

        _Nortazo_VolumeMute_DMIC_Changed_Msg,
        _Nortazo_VolumeMute_MIC_Changed_Msg,
        _Nortazo_VolumeMute_REARMIC_Changed_Msg,
        _Nortazo_VolumeMute_LINEIN_Changed_Msg,

        _Nortazo_Endpoint_Active_Msg,
        _Nortazo_ShutDown_Msg,
        _Nortazo_AGC_STATE_CHANGED_MSG,
        _Nortazo_Driver_Uninstall_Msg,
        _Nortazo_DefaultChangedMic_Msg,
        // ---- Customer Type comunication end ----
    };
}

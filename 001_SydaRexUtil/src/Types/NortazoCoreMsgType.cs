/*
 * Enumerates message kinds, and many underscore-prefixed members have an uppercase alias with the
 * same value. Values are implicit, so each member's number counts only the non-alias members
 * before it: _Nortazo_UnknownType is 0, _Nortazo_Active_Main_Wnd_Msg is 1 and
 * _Nortazo_Jack_Status_Changed_Msg is 2.
 */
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
        /// <summary>
        /// An alias takes the value of the member it names, and the next new member continues from
        /// that value plus one, so aliases never shift the count.
        /// </summary>
        NORTAZO_SERVICE_PREPARE_ACTIVE = _Nortazo_Active_Main_Wnd_Msg,
        // ---- Control panel end ----

        // ---- Customer Type comunication start ----
        _Nortazo_Jack_Status_Changed_Msg,
        NORTAZO_JACK_STATUS_CHANGED = _Nortazo_Jack_Status_Changed_Msg,
        _Nortazo_Jack_Type_Changed_Msg,
        NORTAZO_JACK_TYPE_CHANGED = _Nortazo_Jack_Type_Changed_Msg,

        _Nortazo_VolumeMute_HP_Changed_Msg,
        _Nortazo_VolumeMute_REARHP_Changed_Msg,
        _Nortazo_VolumeMute_SPK_Changed_Msg,
        NORTAZO_SPK_VOLUME_CHANGED_MSG = _Nortazo_VolumeMute_SPK_Changed_Msg,

        _Nortazo_VolumeMute_DMIC_Changed_Msg,
        _Nortazo_VolumeMute_MIC_Changed_Msg,
        NORTAZO_MIC_VOLUME_CHANGED_MSG = _Nortazo_VolumeMute_MIC_Changed_Msg,
        _Nortazo_VolumeMute_REARMIC_Changed_Msg,
        _Nortazo_VolumeMute_LINEIN_Changed_Msg,

        _Nortazo_Endpoint_Active_Msg,
        NORTAZO_WIN_DEFAULT_CHANGED_MSG = _Nortazo_Endpoint_Active_Msg,
        _Nortazo_ShutDown_Msg,
        NORTAZO_SERVICE_SHUTDOWN = _Nortazo_ShutDown_Msg,
        _Nortazo_AGC_STATE_CHANGED_MSG,
        NORTAZO_SERVICE_AGC_CHANGED_MSG = _Nortazo_AGC_STATE_CHANGED_MSG,
        _Nortazo_Driver_Uninstall_Msg,
        NORTAZO_SERVICE_DRIVER_UNINSTALL_MSG = _Nortazo_Driver_Uninstall_Msg,
        _Nortazo_DefaultChangedMic_Msg,
        NORTAZO_SDK_DEFAULT_CHANGED = _Nortazo_DefaultChangedMic_Msg,
        // ---- Customer Type comunication end ----

        // Names of the app's listener with no member above
        NORTAZO_JACK_PROPERTY_CHANGED,
        NORTAZO_CPL_VOLUME_CHANGED,
        NORTAZO_HPL_VOLUME_CHANGED,
        NORTAZO_HPS_VOLUME_CHANGED_MSG,
        NORTAZO_SPS_VOLUME_CHANGED_MSG,
        NORTAZO_SPL_VOLUME_CHANGED_MSG,
        NORTAZO_UWP_UPDATE_UWP_REQ,
    };
}

/*
 * Request codes with explicit values from 0 to 9. Several codes have a second name and Shutdown
 * has two, so a switch cannot list aliases of one value as separate cases.
 */
namespace SydaRex.Util.Types
{
	public enum UwpRequestType
	{
		Unknown               = 0,
		AGC                   = 1,
		MSG_TYPE_SET_AGC_STATUS = AGC,
		Mixer                 = 2,
		Shutdown              = 3,
		MSG_TYPE_CLOSE_UWP    = Shutdown,
		UWP_REQ_UNINSTALL     = Shutdown,
		DriverUninstall       = 4,
		MSG_TYPE_DRIVER_CMD_UNINSTALL = DriverUninstall,
		ResetAudioSvc		  = 5,
		MSG_TYPE_RESTART_AUDIOSVC = ResetAudioSvc,

		// Names of the service and the app with no member above
		MSG_TYPE_SET_APO_STATUS = 6,
		UWP_REQ_DEVCE_ENUM    = 7,
		UWP_REQ_UPDATE_UWP_VER = 8,
		UWP_REQ_UPDATE_PROPERTY = 9,
	}
}

namespace SydaRex.Util.Types
{
	public enum UwpRequestType
	{
		Unknown               = 0,
		AGC                   = 1,
		Mixer                 = 2,
		Shutdown              = 3,
		DriverUninstall       = 4,
		ResetAudioSvc		  = 5,
	}
}

/*
 * Declares P/Invoke bindings into one native library whose exports cover microphone gain and mute,
 * AGC, jack type and plug state, channel volume and mode, mixer, APO and sliding-bass settings,
 * and wraps some of them in C# methods. Every import uses the Cdecl convention. Every wrapper
 * treats a native return of 0 as success. Private imports can only be reached through the Interop*
 * wrappers, which turn the int status into a bool, call CalmeVo.LogInfoIf with !bRet as its
 * condition, and leave any ref output exactly as the native call left it. Public imports are
 * called directly and hand the raw status to the caller.
 */
namespace SydaRex.Util.Utils
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds no managed state, and every member is static, so calls share only whatever the native
    /// library keeps between them. Because nothing here caches results, each wrapper call crosses
    /// into native code again.
    /// </summary>
    public class DriverHelper
    {
        /// <summary>
        /// A const is needed because attribute arguments must be compile-time constants. The
        /// library is located through the normal DLL search the first time any import runs. If it
        /// cannot be loaded, that call throws DllNotFoundException, and an absent export throws
        /// EntryPointNotFoundException. None of the wrappers below catch either exception, so both
        /// reach the caller.
        /// </summary>
        private const string BranoTraUtilSvcDllName = "BranoTraSvc.Util.dll";

        /// <summary>
        /// Cdecl makes the caller pop the arguments after each call. This must match how the export
        /// is built, or a 32-bit process is left with an unbalanced stack after the call returns.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetAudioTextLanguage(int langID);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitializeDMicCtl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnInitializeDMicCtl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EnableMicMute(int adcNo, int enable, int channelNo);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDMicGain(int adcNo, int chNo, int chBranch, int gain);

        /// <summary>
        /// A ref int passes the address of the caller's variable, so the callee writes the gain
        /// straight into it and can also read the value it held before the call.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDMicGain(int adcNo, int chNo, int chBranch, ref int gain);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitializeAgcCtl();

        /// <summary>
        /// Without a MarshalAs attribute, a bool is marshaled as a 4-byte Win32 BOOL where any
        /// nonzero value means true, not as a single byte. The same applies to GetAgcStatus's ref
        /// bool, SetAPOStatus's disable argument and ResetJackConfig's return value.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetAgcStatus(bool agcStatus);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAgcStatus(ref bool agcStatus);

        /// <summary>
        /// This and the private overload taking a window handle both bind to the same export name,
        /// because the entry point defaults to the method name. The native side receives whatever
        /// arguments the chosen overload pushes.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitializeLineCtl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetJackCtlType(int port, ref int type, ref int isPlug);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetCurrentJackType(ref int type);

        /// <summary>
        /// The Delegate is marshaled as an unmanaged function pointer, and a null delegate becomes
        /// a null pointer. The pointer stays valid only while the delegate object is reachable, and
        /// this class keeps no reference to it.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitializeJackCtl(IntPtr windowHandle, Delegate statusChange);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetJackCtlType(int type);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLineInCtlShow(ref int type);

        /// <summary>
        /// A StringBuilder is marshaled as a writable ANSI buffer sized from its capacity. After
        /// the call, the text up to the first null character is copied back into the builder.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetDriverVersion([MarshalAs(UnmanagedType.LPStr)]System.Text.StringBuilder version);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetJackTypeFromDrv(ref int type);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SupportUAJ(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int EnableAGC(ref int enable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRetryCount(ref int count);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int EnableUnmute(ref int enable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitializeLineCtl(IntPtr windowHandle);

        /// <summary>
        /// These two setters return void, so callers get no status and cannot tell whether the
        /// native side accepted the value.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetEPVStatus(int enable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetSecurityEPV(int volume);

        /// <summary>
        /// The same delegate lifetime rule as for InitializeJackCtl applies. The function pointer
        /// handed over is only good while the managed delegate is still referenced somewhere.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int RegisterVolumeChangedCallback(Delegate osAudioVolumeChangedCallback);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int BlockLineinControl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ReleaseLineinControl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SupportEarProtection(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetEarProtectionDefaultVol(ref int volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SupportFastPlugAndUnplug(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetPluggedJackPort(ref int port);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetActiveJackTypeFromOS(ref int activeType);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResetJackConfig();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DisableUwpNotification(ref int disable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int EnableUwpUnplugNotification(ref int enable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SupportLanguage(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SupportMultiChannelModeSelection(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetChannelMode(ref int modeType);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetChannelMode(int modeType);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SupportDrvSendJackType(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsHeadphoneActive(ref int active);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsMicrophoneActive(ref int active);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsHeadsetActive(ref int active);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnmuteTheHp();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SupportStoreMultiUserVolumeSetting(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int WakeupCodecFromD3();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendVerb(int verb);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetMute(int factor, int mute);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMute(int factor, ref int mute);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVolume(int factor, int volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVolume(int factor, ref int volume);

        /// <summary>
        /// The float travels as a 32-bit single: by value in the setter and written in place
        /// through the ref in the getter.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetChannelVolumeDB(int factor, int chNum, ref float volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetChannelVolumeDB(int factor, int chNum, float volume);

        /// <summary>
        /// Takes the slider's 0 to 100 level; GetChannelVolume reports the level as 0.0 to 1.0.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetChannelVolumn(int factor, int chNum, float volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetChannelVolume(int factor, int chNum, ref float volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetAllChannelVolumeLevel(int factor, int volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsEndpointActive(int factor, ref int active);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SupportMixer(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMixer(ref int mixer);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetMixer(int mixer);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetAPOStatus(int endpointEx, bool disable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDefaultAPOStatus(int disable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnInitializeJackCtl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDefaultVol(int endpointEx, ref int vol);

        [DllImport(BranoTraUtilSvcDllName,CallingConvention = CallingConvention.Cdecl)]
        public static extern int UnInitializeLineCtl();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUwpNotifitionDelayTime(ref int delayTime);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUwpNotifitionHoldTime(ref int holdTime);

        /// <summary>
        /// No CharSet is set, so strings are passed as ANSI copies and characters outside the
        /// system code page may not survive the conversion. CapParamet is passed by reference, so
        /// the callee can both read it and overwrite it.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetEffectValue(string strMicName, int Numid, ref int CapParamet);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPanalValue(string strMicName, ref int PanaParamet);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMicInformationLength(ref int strlen);

        /// <summary>
        /// With ref string, the marshaler passes the address of an ANSI copy and builds a new
        /// managed string from whatever pointer is there on return. That pointer must therefore
        /// still be valid, or null, when the call ends.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetMicInformation(ref string str);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitializeMicCall(IntPtr windowHandle);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAPOCtrlSupported(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetAlririoEQCtrlSupported(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDefaultDeviceFactor(int dataFlow, ref int devFactor);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDolbySlidingBassSupported(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetUserSlidingBass(int setValue);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDolbySlidingBassStatus(ref int status);

        /// <summary>
        /// The callee writes the volume into the StringBuilder's buffer, which is copied back to
        /// managed code. It must not write more than the capacity the caller allocated.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDolbySlidingBassVolume([MarshalAs(UnmanagedType.LPStr)]System.Text.StringBuilder volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDolbySlidingBassVolume(string chNum, string volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSlidingBassChannelVolume(int channelNum, ref float volume);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SupportResetAudioSvc(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUwpShowFourChannelSupported(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetRotation();

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetRotationSupported(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetAPOEnable(int enable);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetSDCASupported(ref int support);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SvcGetSDCASupported(ref int support);

        /// <summary>
        /// Returns true only when InitializeJackCtl returns 0; every other status, positive or
        /// negative, counts as failure. statusChange defaults to null, so callers can initialize
        /// without a notification callback. If they pass one and the native side keeps it, they
        /// must hold their own reference to it for as long as notifications may arrive.
        /// </summary>
        public static bool InteropInitializeJackCtl(IntPtr windowHandle, Delegate statusChange = null)
        {
            bool bRet = false;
            // The raw status is not kept, so callers learn only success or failure and never the
            // native error value.
            if (InitializeJackCtl(windowHandle, statusChange) == 0)
            {
                bRet = true;
            }

            // The failure text and the wrapper's name go to LogInfoIf, gated on !bRet, after the
            // result is known and before it is returned.
            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropInitializeJackCtl(statusChange) FAILED", "InteropInitializeJackCtl");
            return bRet;
        }

        /// <summary>
        /// Unlike the other wrappers, this one makes no logging call. version is assigned only on
        /// success, so after a nonzero status the caller's string keeps whatever it held before.
        /// </summary>
        public static bool InteropGetDriverVersion(ref string version)
        {
            bool bRet = false;
            // A capacity of 512 fixes the size of the native buffer the marshaler allocates.
            // ToString then returns only the characters before the first null, so a callee that
            // writes a 9-character version gives a 9-character string.
            System.Text.StringBuilder versionBuilder = new System.Text.StringBuilder(512);
            if (GetDriverVersion(versionBuilder) == 0)
            {
                version = versionBuilder.ToString();
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// type is passed straight through by reference. When the status is nonzero the wrapper
        /// returns false but does not reset type, so it may hold the caller's old value or whatever
        /// the callee wrote before failing.
        /// </summary>
        public static bool InteropGetJackTypeFromDrv(ref int type)
        {
            bool bRet = false;
            if (GetJackTypeFromDrv(ref type) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropCheckPluggedAudioDevType() FAILED", "InteropGetJackTypeFromDrv");
            return bRet;
        }

        /// <summary>
        /// The bool reports only whether the query call succeeded. Whether the feature is supported
        /// is in support, which the caller must read separately. For example, status 0 with support
        /// 0 returns true, and support then says no.
        /// </summary>
        public static bool InteropSupportUAJ(ref int support)
        {
            bool bRet = false;
            if (SupportUAJ(ref support) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropSupportUAJ() FAILED", "InteropSupportUAJ");
            return bRet;
        }

        /// <summary>
        /// enable goes by reference, so the native side can read it, overwrite it, or both. The
        /// wrapper cannot tell which happened and reports only the status.
        /// </summary>
        public static bool InteropEnableAGC(ref int enable)
        {
            bool bRet = false;
            if (EnableAGC(ref enable) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropEnableAGC() FAILED", "InteropEnableAGC");
            return bRet;
        }

        /// <summary>
        /// count is passed through without any range check, so a zero or negative value written by
        /// the callee reaches the caller unchanged.
        /// </summary>
        public static bool InteropGetRetryCount(ref int count)
        {
            bool bRet = false;
            if (GetRetryCount(ref count) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropGetRetryCount() FAILED", "InteropGetRetryCount");
            return bRet;
        }

        /// <summary>
        /// Follows the same pattern: status 0 gives true, and enable carries whatever the native
        /// side left in it.
        /// </summary>
        public static bool InteropEnableUnmute(ref int enable)
        {
            bool bRet = false;
            if (EnableUnmute(ref enable) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropEnableUnmute() FAILED", "InteropEnableUnmute");
            return bRet;
        }

        /// <summary>
        /// Calls the private window-handle overload, not the public parameterless
        /// InitializeLineCtl. Both resolve to the same export, so the argument count is what tells
        /// them apart.
        /// </summary>
        public static bool InteropInitializeLineCtl(IntPtr windowHandle)
        {
            bool bRet = false;
            if (InitializeLineCtl(windowHandle) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropInitializeLineCtl(callback) FAILED", "InteropInitializeLineCtl");
            return bRet;
        }

        /// <summary>
        /// The delegate is handed to the native library as a function pointer and is not stored
        /// here. Keep it referenced for as long as callbacks may arrive, or the garbage collector
        /// can reclaim it and later calls through the pointer land on freed code.
        /// </summary>
        public static bool InteropRegisterVolumeChangedCallback(Delegate osAudioVolumeChangedCallback)
        {
            bool bRet = false;
            if (RegisterVolumeChangedCallback(osAudioVolumeChangedCallback) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::RegisterVolumeChangedCallback FAILED", "InteropRegisterVolumeChangedCallback");
            return bRet;
        }

        /// <summary>
        /// Like InteropSupportUAJ, true means only that the query ran. The support flag itself
        /// comes back in support.
        /// </summary>
        public static bool InteropSupportEarProtection(ref int support)
        {
            bool bRet = false;
            if (SupportEarProtection(ref support) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropSupportEarProtection FAILED", "InteropSupportEarProtection");
            return bRet;
        }

        /// <summary>
        /// This reads through GetEarProtectionDefaultVol, so it only fetches a value into volume
        /// and sets no volume anywhere.
        /// </summary>
        public static bool InteropEarProtectionVolume(ref int volume)
        {
            bool bRet = false;
            if (GetEarProtectionDefaultVol(ref volume) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropEarProtectionVolume FAILED", "InteropEarProtectionVolume");
            return bRet;
        }

        /// <summary>
        /// Wraps SupportFastPlugAndUnplug. The bool is the call's success, and support holds the
        /// flag the native side wrote.
        /// </summary>
        public static bool InteropSupportFastPlug(ref int support)
        {
            bool bRet = false;
            if (SupportFastPlugAndUnplug(ref support) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::SupportFastPlugAndUnplug FAILED", "InteropSupportFastPlug");
            return bRet;
        }

        /// <summary>
        /// port receives the native value only by reference. On a false return it is not reset and
        /// should not be relied on.
        /// </summary>
        public static bool InteropGetPluggedJackPort(ref int port)
        {
            bool bRet = false;
            if (GetPluggedJackPort(ref port) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InteropGetPluggedJackPort FAILED", "InteropGetPluggedJackPort");
            return bRet;
        }

        /// <summary>
        /// Same pattern: true after status 0, and activeType carries the value read by the native
        /// side.
        /// </summary>
        public static bool InteropGetActiveJackTypeFromOS(ref int activeType)
        {
            bool bRet = false;
            if (GetActiveJackTypeFromOS(ref activeType) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::GetActiveJackTypeFromOS FAILED", "InteropGetActiveJackTypeFromOS");
            return bRet;
        }

        /// <summary>
        /// The window handle is passed unchanged to InitializeMicCall. Any handle the caller
        /// supplies, including IntPtr.Zero, reaches native code without checking.
        /// </summary>
        public static bool InteropInitializeMicCall(IntPtr windowHandle)
        {
            bool bRet = false;
            // LogInfo is called unconditionally before the native call, unlike the other wrappers,
            // which only call LogInfoIf after the result is known.
            CalmeVo.LogInfo("InteropInitializeMicCall windowHandle", "InteropInitializeMicCall");
            if (InitializeMicCall(windowHandle) == 0)
            {
                bRet = true;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::InitializeMicCall(statusChange) FAILED", "InteropInitializeMicCall");
            return bRet;
        }

        /// <summary>
        /// Unlike the other Support* wrappers, true here requires both a 0 status and support equal
        /// to exactly 1. Status 0 with support 0 or 2 returns false and also reaches LogInfoIf with
        /// the FAILED text. support still carries the native value in every case.
        /// </summary>
        public static bool InteropSupportResetAudioSvc(ref int support)
        {
            bool bRet = false;
            if (SupportResetAudioSvc(ref support) == 0)
            {
                // Leaving bRet false on a nonzero status means a failed call and a successful call
                // reporting anything other than 1 look the same to the caller.
                bRet = support == 1;
            }

            CalmeVo.LogInfoIf(!bRet, "DriverHelper::SupportResetAudioSvc FAILED", "InteropSupportResetAudioSvc");

            return bRet;
        }
    }
}

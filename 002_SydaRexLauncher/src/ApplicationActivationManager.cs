using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SydaRex.Launcher
{
    /// <summary>
    /// Values are bit flags and may be combined with |, for example NoErrorUI | NoSplashScreen =
    /// 0x06.
    /// </summary>
    public enum ActivateOptions
    {
        None = 0x00, // No flags set
        DesignMode = 0x01,  // The application is being activated for design mode, and thus will not be queued to received notifications when they are available.
        NoErrorUI = 0x02,  // Do not show an error dialog if the app fails to activate.                                
        NoSplashScreen = 0x04,  // Do not show the splash screen when activating the app.
    }
    // The CoClass ApplicationActivationManager.
    [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
    internal class ApplicationActivationManager : IApplicationActivationManager
    {
        /// <summary>
        /// These extern methods have no managed body. Calls are dispatched to the COM object
        /// created from the CLSID above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, out UInt32 processId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateForFile([In] string appUserModelId, [In] IntPtr itemArray, [In] string verb, out uint processId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateForProtocol([In] string appUserModelId, [In] IntPtr itemArray, out uint processId);
    }
}

using System;
using System.Runtime.InteropServices;

namespace SydaRex.Launcher
{
    /// <summary>
    /// Method order must match the native vtable, since calls bind by slot position. Reordering or
    /// inserting a method breaks every call.
    /// </summary>
    [ComImport]
    [Guid("2e941141-7f97-4756-ba1d-9decde894a3d")]       
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IApplicationActivationManager
    {
        IntPtr ActivateApplication([In] string appUserModelId, [In] string arguments, [In] ActivateOptions options, out UInt32 processId);
        IntPtr ActivateForFile([In] string appUserModelId, [In] IntPtr itemArray, [In] string verb, out UInt32 processId);
        IntPtr ActivateForProtocol([In] string appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
    }
}

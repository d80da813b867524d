using System;
using System.Runtime.InteropServices;

namespace SydaRex.Util.Utils
{
    /// <summary>
    /// Wraps the native registry helpers exported by the service DLL; each method returns true only
    /// when the native call reports 0, and logs the key on any other result.
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// The DLL is resolved by the loader at first call, so it must sit where the process can
        /// find it or the first call throws DllNotFoundException.
        /// </summary>
        private const string BranoTraUtilSvcDllName = "BranoTraSvc.Util.dll";
        //int CreateKey(HKEY hive, const wchar_t* key);
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int CreateKey(RegistryHiveType hive, [MarshalAs(UnmanagedType.LPWStr)] string key);

        //bool KeyExists(HKEY hive, const wchar_t* key);
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        static extern bool KeyExists(RegistryHiveType hive, [MarshalAs(UnmanagedType.LPWStr)] string key);

        //int WriteRegistryInt32(HKEY hive, const wchar_t* key, const wchar_t* valueName, unsigned int value);
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteRegistryInt32(RegistryHiveType hive, [MarshalAs(UnmanagedType.LPWStr)] string key, [MarshalAs(UnmanagedType.LPWStr)]  string valueName, UInt32 value);

        //int WriteRegistryString(HKEY hive, const wchar_t* key, const wchar_t* valueName, const wchar_t* value);
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteRegistryString(RegistryHiveType hive, [MarshalAs(UnmanagedType.LPWStr)] string key, [MarshalAs(UnmanagedType.LPWStr)] string valueName, [MarshalAs(UnmanagedType.LPWStr)] string value);

        //int ReadRegistryInt32(HKEY hive, const wchar_t* key, const wchar_t* valueName, unsigned int& value);
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadRegistryInt32(RegistryHiveType hive, [MarshalAs(UnmanagedType.LPWStr)] string key, [MarshalAs(UnmanagedType.LPWStr)] string valueName, ref UInt32 value);

        //int ReadRegistryString(HKEY hive, const wchar_t* key, const wchar_t* valueName, wchar_t* value, const unsigned int valueLen);
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadRegistryString(RegistryHiveType hive, [MarshalAs(UnmanagedType.LPWStr)] string key, [MarshalAs(UnmanagedType.LPWStr)] string valueName, [MarshalAs(UnmanagedType.LPWStr)] string value, UInt32 valueLen);

        /// <summary>
        /// Returns true when the native CreateKey returns 0; any nonzero code is collapsed to false
        /// and only the key path is logged.
        /// </summary>
        public static bool InteropCreateKey(RegistryHiveType hive, string key)
        {
            bool ret = false;
            if (CreateKey(hive, key) == 0)
            {
                ret = true;
            }

            CalmeVo.LogInfoIf(!ret, "InteropCreateKey() failed. Key:" + key);

            return ret;
        }

        /// <summary>
        /// Unlike the other wrappers, the native call returns a bool, so a missing key is logged
        /// the same way as a failed call.
        /// </summary>
        public static bool InteropKeyExists(RegistryHiveType hive, string key)
        {
            bool ret = false;
            if(KeyExists(hive, key))
            {
                ret = true;
            }

            CalmeVo.LogInfoIf(!ret, "InteropKeyExists() failed. Key:" + key);

            return ret;
        }

        /// <summary>
        /// Writes an unsigned 32-bit value; success is a native return of 0.
        /// </summary>
        public static bool InteropWriteRegistryInt32(RegistryHiveType hive, string key, string valueName, UInt32 value)
        {
            bool ret = false;
            if(WriteRegistryInt32(hive, key, valueName, value) == 0)
            {
                ret = true;
            }

            CalmeVo.LogInfoIf(!ret, "InteropWriteRegistryInt32() failed. Key:" + key + ", ValueName:" + valueName);

            return ret;
        }

        /// <summary>
        /// The value is passed by reference, so the caller's variable keeps its prior contents when
        /// the native read fails.
        /// </summary>
        public static bool InteropReadRegistryInt32(RegistryHiveType hive, string key, string valueName, ref UInt32 value)
        {
            bool ret = false;
            if(ReadRegistryInt32(hive, key, valueName, ref value) == 0)
            {
                ret = true;
            }

            CalmeVo.LogInfoIf(!ret, "InteropReadRegistryInt32() failed. Key:" + key + ", ValueName:" + valueName);

            return ret;
        }

        public static bool InteropWriteRegistryString(RegistryHiveType hive, string key, string valueName, string value)
        {
            bool ret = false;
            if(WriteRegistryString(hive, key, valueName, value) == 0)
            {
                ret = true;
            }

            CalmeVo.LogInfoIf(!ret, "InteropWriteRegistryString() failed. Key:" + key + ", ValueName:" + valueName);

            return ret;
        }

        /// <summary>
        /// The buffer length comes from value.Length, not from valueLen, so the caller must pass a
        /// string of the wanted capacity; a null value throws before the native call.
        /// </summary>
        public static bool InteropReadRegistryString(RegistryHiveType hive, string key, string valueName, string value,  ref UInt32 valueLen)
        {
            bool ret = false;
            // The native side writes into the marshalled copy of value, so the text read is not
            // returned through this string.
            if (ReadRegistryString(hive, key, valueName, value, (uint)value.Length) == 0)
            {
                ret = true;
            }

            CalmeVo.LogInfoIf(!ret, "InteropReadRegistryString() failed. Key:" + key + ", ValueName:" + valueName);

            return ret;
        }
    }
}

/*
 * Reads, writes and checks registry values through the managed RegistryKey API, and opens raw
 * advapi32 key handles for change notification and for DWORD reads under HKEY_USERS. For
 * notification, the caller first gets a handle from OpenKeyForNotification, then passes it with an
 * event to RegisterForKeyNotification, and must later release it with CloseKey; this class does
 * not keep the handle. The managed methods share the cached root keys and close each subkey they
 * open. Most methods catch exceptions, log them through CalmeVo where shown, and report failure as
 * false or leave the ref argument unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SydaRex.Util.Utils
{
    public class RegistryUtils_
    {
        /// <summary>
        /// Passed unchanged as the dwNotifyFilter argument of RegNotifyChangeKeyValue, so each
        /// member must equal the matching Win32 filter bit; combine them with bitwise OR.
        /// </summary>
        [Flags]
        public enum NotifcationFlags : int
        {
            Subkey = 1,
            Attribute = 2,
            Value = 4,
            Security = 8,
        }
        /// <summary>
        /// Shared root keys used by Read, Write, KeyExists and SubKeyExists to open subkeys; the
        /// roots themselves are never closed here.
        /// </summary>
        private static readonly RegistryKey LocalMachine = Registry.LocalMachine;
        private static readonly RegistryKey CurrentUser = Registry.CurrentUser;
        private static readonly RegistryKey Users = Registry.Users;
        private static readonly RegistryKey ClassesRoot = Registry.ClassesRoot;
        /// <summary>
        /// The unchecked cast gives a negative int, which IntPtr sign-extends on 64-bit processes,
        /// matching how Win32 represents the predefined hive handles.
        /// </summary>
        private static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        private static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        private static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        private static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));
        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", SetLastError = true)]
        private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);
        [DllImport("advapi32.dll", EntryPoint = "RegNotifyChangeKeyValue", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, NotifcationFlags dwNotifyFilter, System.Runtime.InteropServices.SafeHandle hEvent, bool fAsynchronous);
        [DllImport("advapi32.dll", EntryPoint = "RegCloseKey", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = true)]
        private static extern uint RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, IntPtr lpData, ref int lpcbData);

        /// <summary>
        /// Added to KEY_READ in both RegOpenKeyEx calls; the bits do not overlap, so 0x20019 +
        /// 0x100 = 0x20119 is the same as OR-ing them and requests the 64-bit registry view.
        /// </summary>
        private const int KEY_WOW64_64KEY = 0x00000100;
        private const int KEY_NOTIFY = 0x00000010;
        /// <summary>
        /// 0x20019 already contains the KEY_NOTIFY bit 0x10, which is what lets a handle opened
        /// with it be passed to RegNotifyChangeKeyValue.
        /// </summary>
        private const int KEY_READ = 0x20019;
        private const int Int32ByteSize = 4;
        private const int ERROR_SUCCESS = 0;

        /// <summary>
        /// True only for a non-null value whose runtime type is exactly Int32 or String; for
        /// example a boxed int? holding 5 gives true, while a long 5 or a null string gives false.
        /// </summary>
        public static bool CheckType<T>(T value)
        {
            try
            {
                object o = value;
                if (o == null) return false;
                if (o.GetType() == typeof(Int32)) return true;
                if (o.GetType() == typeof(String)) return true;
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Returns the Win32 status code, 0 when the handle was closed.
        /// </summary>
        public static int CloseKey(IntPtr keyHandle)
        {
            return RegCloseKey(keyHandle);
        }

        /// <summary>
        /// GetHiveAsInt32 runs outside any try, so an undefined hive value reaches the caller as
        /// ArgumentException.
        /// </summary>
        public static int OpenKeyForNotification(RegistryHive hive, string key, ref IntPtr handle)
        {
            return OpenKeyForNotification(GetHiveAsInt32(hive), key, ref handle);
        }

        private static int OpenKeyForNotification(IntPtr hive, string key, ref IntPtr handle)
        {
            try
            {
                IntPtr hKey = IntPtr.Zero;
                // The handle is written only on ERROR_SUCCESS; on any other status the caller's
                // handle keeps its previous value and the nonzero Win32 code is returned.
                int result = RegOpenKeyEx(hive, key, 0, KEY_READ + KEY_WOW64_64KEY, out hKey);
                if (result == ERROR_SUCCESS) handle = hKey;
                return result;
            }
            catch (Exception) { }
            // Returns ERROR_SUCCESS when the call throws, so callers cannot tell this case from a
            // successful open by the result alone.
            return ERROR_SUCCESS;
        }

        /// <summary>
        /// Maps each named RegistryHive member to the predefined Win32 hive handle for the raw API
        /// calls.
        /// </summary>
        public static IntPtr GetHiveAsInt32(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.ClassesRoot: return HKEY_CLASSES_ROOT;
                case RegistryHive.CurrentConfig: return HKEY_CURRENT_CONFIG;
                case RegistryHive.CurrentUser: return HKEY_CURRENT_USER;
                case RegistryHive.DynData: return HKEY_DYN_DATA;
                case RegistryHive.LocalMachine: return HKEY_LOCAL_MACHINE;
                case RegistryHive.PerformanceData: return HKEY_PERFORMANCE_DATA;
                case RegistryHive.Users: return HKEY_USERS;
                // Reached only by values cast into RegistryHive that match no named member.
                default: throw new ArgumentException();
            }
        }

        public static int RegisterForKeyNotification(IntPtr keyHandle, SafeHandle hEvent)
        {
            // Watches the key and its whole subtree for subkey and value changes (flags 1 | 4 =
            // 5). With fAsynchronous true the call returns at once and signals hEvent on the next
            // change; each call arms a single signal, so the caller must call again after each
            // signal and keep the handle open meanwhile.
            return RegNotifyChangeKeyValue(keyHandle, true, NotifcationFlags.Subkey | NotifcationFlags.Value, hEvent, true);
        }

        /// <summary>
        /// On success value receives the stored object cast to T and the result is true; on any
        /// failure value is left untouched and the result is false.
        /// </summary>
        public static bool Read<T>(Microsoft.Win32.RegistryHive hive, string keyPath, string keyName, ref T value)
        {
            bool retVal = false;
            try
            {
                RegistryKey hkey = null;
                Object objStr = null;
                // Only CurrentUser, LocalMachine and Users are served; any other hive leaves hkey
                // null, so the call returns false.
                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        hkey = CurrentUser.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        hkey = LocalMachine.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.Users:
                        hkey = Users.OpenSubKey(keyPath, false);
                        break;
                    default:
                        break;
                }

                if (hkey != null)
                {
                    // GetValue returns null when the named value is missing, which also gives
                    // false.
                    objStr = hkey.GetValue(keyName);
                    hkey.Close();
                    if (objStr != null)
                    {
                        // A direct unboxing cast: a DWORD read as long or a string read as int
                        // throws InvalidCastException, which is logged and makes the call return
                        // false. The key is already closed.
                        value = (T)objStr;
                        retVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SydaRex.Util.CalmeVo.LogError(ex.Message);
            }

            // Called with !retVal, so this message concerns the failed case only.
            SydaRex.Util.CalmeVo.LogInfoIf(!retVal, "RegistryUtil::Read() FAILED KeyPath:" + keyPath + ", Key:" + keyName);
            return retVal;
        }

        /// <summary>
        /// Unlike Read, this opens the key under HKEY_USERS through RegOpenKeyEx with the 64-bit
        /// view and accepts only a DWORD value; a missing key, a missing value or another value
        /// type all give false with value unchanged.
        /// </summary>
        public static bool ReadAppPackageInfo(string keyPath, string keyName, ref int value)
        {
            bool retVal = false;
            try
            {
                IntPtr pKey = IntPtr.Zero;
                int hresult = RegOpenKeyEx(HKEY_USERS, keyPath, 0, KEY_READ + KEY_WOW64_64KEY, out pKey);
                if (hresult == ERROR_SUCCESS)
                {
                    if (SydaRex.Util.Utils.RegistryUtils_.GetRegDwordValue(pKey, keyName, ref value))
                    {
                        retVal = true; // we have some value :-)
                    }
                }
                RegCloseKey(pKey);
            }
            catch (Exception) { }
            return retVal;
        }

        /// <summary>
        /// Uses the usual two-call pattern: the first query with a null buffer only fills size,
        /// then a buffer of that size is allocated and the second query fills it.
        /// </summary>
        private static bool GetRegDwordValue(IntPtr pKey, string valName, ref int val)
        {
            bool bValueAcquired = false;
            IntPtr valueData = IntPtr.Zero;
            int size = 0;
            RegistryValueKind KeyType = RegistryValueKind.Unknown;
            // KeyType is passed by ref as RegistryValueKind, whose numbers match the Win32 REG_
            // type codes, so the type written back can be compared directly.
            uint ret = RegQueryValueEx(pKey, valName, 0, ref KeyType, IntPtr.Zero, ref size);
            // A missing value leaves size at 0, so nothing is allocated and the result stays
            // false; a DWORD gives size 4, which ReadInt32 then reads in full.
            if (size != 0)
            {
                valueData = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                ret = RegQueryValueEx(pKey, valName, 0, ref KeyType, valueData, ref size);
                if (ret == ERROR_SUCCESS)
                {
                    // Values of any other type, such as a string or QWORD, are read into the
                    // buffer but rejected here.
                    if (RegistryValueKind.DWord == KeyType)
                    {
                        val = System.Runtime.InteropServices.Marshal.ReadInt32(valueData);
                        bValueAcquired = true;
                    }
                }
            }
            // The buffer is freed on every path that allocated it, whether or not a DWORD was
            // found.
            if (valueData != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(valueData);
            }
            return bValueAcquired;
        }

        /// <summary>
        /// Picks the stored kind from the runtime type: Int32 becomes DWord, Int64 QWord, Boolean a
        /// DWord of 1 or 0, and anything else a String value; for example true is stored as DWord
        /// 1. A null value returns at once, writing and logging nothing.
        /// </summary>
        public static void Write(Microsoft.Win32.RegistryHive hive, string keyPath, string keyName, Object value)
        {
            if (value == null) return;
            if (value is Int32)
                RegistryUtils_.Write(hive, keyPath, keyName, (Int32)value, RegistryValueKind.DWord);
            else if (value is Int64)
                RegistryUtils_.Write(hive, keyPath, keyName, (Int64)value, RegistryValueKind.QWord);
            else if (value is Boolean)
                RegistryUtils_.Write(hive, keyPath, keyName, (((Boolean)value) ? 1 : 0), RegistryValueKind.DWord);
            else
                RegistryUtils_.Write(hive, keyPath, keyName, value, RegistryValueKind.String);
        }

        /// <summary>
        /// Only CurrentUser and LocalMachine are written; any other hive leaves hkey null, so
        /// nothing is written and nothing is logged.
        /// </summary>
        public static void Write(Microsoft.Win32.RegistryHive hive, string keyPath, string keyName, Object value, RegistryValueKind kind)
        {
            try
            {
                RegistryKey hkey = null;
                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        hkey = CurrentUser.OpenSubKey(keyPath, true);
                        if (hkey == null)
                        {
                            // CreateSubKey also creates any missing intermediate keys along
                            // keyPath.
                            hkey = CurrentUser.CreateSubKey(keyPath);
                        }
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        hkey = LocalMachine.OpenSubKey(keyPath, true);
                        if (hkey == null)
                        {
                            hkey = LocalMachine.CreateSubKey(keyPath);
                        }
                        break;
                    default:
                        break;
                }

                if (hkey != null)
                {
                    // With RegistryValueKind.String, SetValue stores the object's string form; a
                    // value that cannot be converted to kind throws, and the exception is logged.
                    hkey.SetValue(keyName, value, kind);
                    hkey.Close();
                }
            }
            catch (Exception ex)
            {
                SydaRex.Util.CalmeVo.LogError(ex.Message);
            }
        }

        /// <summary>
        /// True only when keyPath opens under CurrentUser or LocalMachine and holds a value named
        /// key; the key argument names a value, not a subkey, and other hives always give false.
        /// </summary>
        public static bool KeyExists(Microsoft.Win32.RegistryHive hive, string keyPath, string key)
        {
            bool retVal = false;
            try
            {
                RegistryKey hkey = null;
                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        hkey = CurrentUser.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        hkey = LocalMachine.OpenSubKey(keyPath, false);
                        break;
                    default:
                        break;
                }

                if (hkey != null)
                {
                    // GetValue returns null for a missing value, so a present value of any type
                    // counts as existing.
                    retVal = hkey.GetValue(key) != null;
                    hkey.Close();
                }
            }
            catch (Exception ex)
            {
                SydaRex.Util.CalmeVo.LogError(ex.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Checks whether keyPath has a direct child named subKey under Users, CurrentUser,
        /// LocalMachine or ClassesRoot; a missing keyPath or any other hive gives false.
        /// </summary>
        public static bool SubKeyExists(Microsoft.Win32.RegistryHive hive, string keyPath, string subKey)
        {
            bool retVal = false;
            String fullSubKey = keyPath + "\\" + subKey;
            try
            {
                RegistryKey hkey = null;
                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.Users:
                        hkey = Users.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        hkey = CurrentUser.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        hkey = LocalMachine.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.ClassesRoot:
                        hkey = ClassesRoot.OpenSubKey(keyPath, false);
                        break;
                    default:
                        break;
                }

                if (hkey != null)
                {
                    // GetSubKeyNames lists only direct children, so a subKey containing a
                    // backslash never matches.
                    foreach (String kt in hkey.GetSubKeyNames())
                    {
                        // Matches only an existing subkey of exactly the requested name,
                        // case-insensitively; fullSubKey is never consulted.
                        if (string.Equals(subKey, kt, StringComparison.CurrentCultureIgnoreCase))
                        {
                            retVal = true;
                            break;
                        }
                    }
                    hkey.Close();
                }
            }
            catch (Exception ex)
            {
                SydaRex.Util.CalmeVo.LogError(ex.Message);
            }

            return retVal;
        }
    }
}

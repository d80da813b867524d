using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SydaRex.Util.Utils
{
    /// <summary>
    /// Registry access through both Microsoft.Win32.RegistryKey and raw advapi32 calls; the raw
    /// path is used for change notification and for reading a DWORD from HKEY_USERS with the 64-bit
    /// view.
    /// </summary>
    public class RegistryUtils
    {
        ///<summary>
        /// Notification flags
        ///</summary>
        [Flags]
        public enum NotifcationFlags
        {
            Subkey = 0x0001,
            Attribute = 0x0002,
            Value = 0x0004,
            Security = 0x0008
        }

        /// <summary>
        /// KEY_WOW64_64KEY forces the 64-bit registry view even from a 32-bit process.
        /// </summary>
        private const Int32 KEY_WOW64_64KEY = 0x0100;
        private const Int32 KEY_NOTIFY = 0x0010;
        /// <summary>
        /// KEY_READ as a decimal value; it is combined with KEY_NOTIFY when opening keys to watch.
        /// </summary>
        private const Int32 KEY_READ = 131097;
        private const Int32 Int32ByteSize = 4;
        private const Int32 ERROR_SUCCESS = 0;

        //
        // RegOpenKeyEX
        //
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(
            IntPtr hKey,
            string subKey,
            uint options,
            int samDesired,
            out IntPtr phkResult);
        //
        // RegNotifyChangeKeyValue
        //
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(
            IntPtr hKey,
            bool bWatchSubtree,
            NotifcationFlags dwNotifyFilter,
            SafeHandle hEvent,
            bool fAsynchronous);
        //
        // RegCloseKey
        //
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(
            IntPtr hKey);

        [DllImport(@"advapi32.dll", SetLastError = true)]
        static extern uint RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref RegistryValueKind lpType, IntPtr lpData, ref int lpcbData);

        private static readonly RegistryKey LocalMachine = Registry.LocalMachine;
        private static readonly RegistryKey CurrentUser = Registry.CurrentUser;
        private static readonly RegistryKey Users = Registry.Users;
        private static readonly RegistryKey ClassesRoot = Registry.ClassesRoot;
        // HKEY predefined values.
        private static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
        private static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
        private static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
        private static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

        /// <summary>
        /// Returns true only for a non-null Int32 or String; boxing into object allows the runtime
        /// type test on an unconstrained T.
        /// </summary>
        public static bool CheckType<T>(T value) // value is int or string
        {
            try
            {
                object temp = value; // stupid " Possibly impossible type check." 
                if (temp == null)
                {
                    return false;
                }
                if (temp.GetType() == typeof(System.Int32))
                {
                     return true;
                }
                else if (temp.GetType() == typeof(System.String))
                {
                     return true;
                }
            }
            catch(Exception)
            {
            }
            return false;
        }

        public static Int32 CloseKey(IntPtr keyHandle)
        {
            return RegCloseKey(keyHandle);
        }

        /// <summary>
        /// Opens a key with notify and read rights in the 64-bit view; on success the caller owns
        /// the handle and must release it with CloseKey.
        /// </summary>
        public static Int32 OpenKeyForNotification(Microsoft.Win32.RegistryHive hive, string key, ref IntPtr handle)
        {
            return OpenKeyForNotification(GetHiveAsInt32(hive), key, ref handle);
        }

        /// <summary>
        /// handle is left unchanged when the open fails; the Win32 error code is returned instead.
        /// </summary>
        private static Int32 OpenKeyForNotification(IntPtr hive, string key, ref IntPtr handle)
        {
            try
            {
                IntPtr intPtr = IntPtr.Zero;
                Int32 iRes = RegOpenKeyEx(
                    hive,
                    key,
                    0,
                    KEY_NOTIFY | KEY_READ | KEY_WOW64_64KEY,
                    out intPtr);

                if (iRes == ERROR_SUCCESS)
                {
                    handle = intPtr;
                }

                return iRes;
            }
            catch(Exception)
            {
            }

            // Reached only if the P/Invoke itself throws, and reports ERROR_SUCCESS even though
            // handle was not set.
            return ERROR_SUCCESS;
        }

        /// <summary>
        /// Maps a managed hive to its predefined HKEY handle; any other enum value throws
        /// ArgumentException.
        /// </summary>
        public static IntPtr GetHiveAsInt32(Microsoft.Win32.RegistryHive hive)
        {
            switch (hive)
            {
                case Microsoft.Win32.RegistryHive.ClassesRoot:
                    return HKEY_CLASSES_ROOT;
                case Microsoft.Win32.RegistryHive.CurrentConfig:
                    return HKEY_CURRENT_CONFIG;
                case Microsoft.Win32.RegistryHive.CurrentUser:
                    return HKEY_CURRENT_USER;
                case Microsoft.Win32.RegistryHive.DynData:
                    return HKEY_DYN_DATA;
                case Microsoft.Win32.RegistryHive.LocalMachine:
                    return HKEY_LOCAL_MACHINE;
                case Microsoft.Win32.RegistryHive.PerformanceData:
                    return HKEY_PERFORMANCE_DATA;
                case Microsoft.Win32.RegistryHive.Users:
                    return HKEY_USERS;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Watches the whole subtree for subkey and value changes and signals hEvent
        /// asynchronously; the registration fires once, so it must be renewed after each signal.
        /// </summary>
        public static Int32 RegisterForKeyNotification(IntPtr keyHandle, SafeHandle hEvent)
        {
            return RegNotifyChangeKeyValue(
                keyHandle,
                true,
                NotifcationFlags.Subkey | NotifcationFlags.Value,
                hEvent,
                true);
        }

        /// <summary>
        /// Only CurrentUser, LocalMachine and Users are opened; other hives leave key null and
        /// return false. The cast to T throws if the stored kind differs, for example a DWORD read
        /// as string.
        /// </summary>
        public static bool Read<T>(Microsoft.Win32.RegistryHive hive, string keyPath, string keyName, ref T value)
        {
            bool ret = false;

            try
            {
                RegistryKey key = null;
                object registryValueObject = null;

                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        key = CurrentUser.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        key = LocalMachine.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.Users:
                        key = Users.OpenSubKey(keyPath, false);
                        break;
                }

                if (key != null)
                {
                    registryValueObject = key.GetValue(keyName);
                    key.Close();
                    if (registryValueObject != null)
                    {
                        value = (T)registryValueObject;
                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Wraps every failure, including a bad cast, into a plain Exception holding the
                // original text.
                throw new Exception(String.Format("RegistryUtil::Read exception = {0}", e));
            }
            return ret;
        }

        /// <summary>
        /// Reads a DWORD under HKEY_USERS in the 64-bit view; returns false if the key or value is
        /// missing or is not a DWORD.
        /// </summary>
        public static bool ReadAppPackageInfo(string keyPath, string keyName, ref int value)
        {
            bool ret = false;

            try
            {
				IntPtr keyHandle = IntPtr.Zero;

                // Open the key.
                Int32 result = RegOpenKeyEx(HKEY_USERS, keyPath, 0, KEY_READ | KEY_WOW64_64KEY, out keyHandle);

				if (result == ERROR_SUCCESS)
				{
                    if (GetRegDwordValue(keyHandle, keyName, ref value))
                    {
                        ret = true;
                    }
                }
				// Runs even when the open failed, in which case keyHandle is still IntPtr.Zero.
				RegCloseKey(keyHandle);
            }
            catch (Exception)
			{
            }

            return ret;
        }

		/// <summary>
		/// Two-pass query: the first call with a null buffer only fills pSize, the second reads the
		/// data into a buffer of that size.
		/// </summary>
		private static bool GetRegDwordValue(IntPtr pKey, string valName, ref int val)
		{
			bool ret = false;

			IntPtr pValue = IntPtr.Zero;
			Int32 pSize = 0;
			RegistryValueKind pType = RegistryValueKind.Unknown;

			uint retVal = RegQueryValueEx(pKey, valName, 0, ref pType, IntPtr.Zero, ref pSize);

			// A size of 0 means the value is absent or empty, so nothing is allocated and false is
			// returned.
			if (pSize != 0)
			{
				pValue = Marshal.AllocHGlobal(pSize);
				retVal = RegQueryValueEx(pKey, valName, 0, ref pType, pValue, ref pSize);
				if (retVal == ERROR_SUCCESS)
				{
					// Checking the type guards ReadInt32 from reading a buffer holding some other
					// kind, such as a short string.
					if (RegistryValueKind.DWord == pType)
					{
						val = Marshal.ReadInt32(pValue);
						ret = true;
					}
				}
			}
			if (pValue != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(pValue);
			}
			return ret;
		}

		/// <summary>
		/// Picks the registry kind from the runtime type: int as DWord, long as QWord, bool as
		/// DWord 1 or 0, everything else as String; null is ignored.
		/// </summary>
		public static void Write(Microsoft.Win32.RegistryHive hive, string keyPath, string keyName, object value)
		{
            if(value == null)
            {
                return;
            }
			if (value is int)
			{
				Write(hive, keyPath, keyName, value, RegistryValueKind.DWord);
			}
			else if (value is long)
			{
				Write(hive, keyPath, keyName, value, RegistryValueKind.QWord);
			}
            else if(value is bool)
            {
                Write(hive, keyPath, keyName, ((bool)value ? 1 : 0), RegistryValueKind.DWord);
            }
			else
			{
				Write(hive, keyPath, keyName, value, RegistryValueKind.String);
			}
		}

		/// <summary>
		/// Creates the key when missing; only CurrentUser and LocalMachine are written, other hives
		/// are silently skipped.
		/// </summary>
		public static void Write(Microsoft.Win32.RegistryHive hive, string keyPath, string keyName, object value, RegistryValueKind kind)
        {
            try
            {
                RegistryKey key = null;

                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        key = CurrentUser.OpenSubKey(keyPath, true);
                        if (key == null)
                        {
                            key = CurrentUser.CreateSubKey(keyPath);
                        }
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        key = LocalMachine.OpenSubKey(keyPath, true);
                        if (key == null)
                        {
                            key = LocalMachine.CreateSubKey(keyPath);
                        }
                        break;
                }

				if (key != null)
				{
					key.SetValue(keyName, value, kind);
					key.Close();
				}
			}
            catch (Exception e)
            {
                throw new Exception(String.Format("RegistryUti::Write exception = {0}", e));
            }
        }

        /// <summary>
        /// Despite the name, checks for a value named key under keyPath, not a subkey, and logs an
        /// error when absent.
        /// </summary>
        public static bool KeyExists(Microsoft.Win32.RegistryHive hive, string keyPath, string key)
        {
            bool exists = false;

            try
            {
                RegistryKey regKey = null;

                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        regKey = CurrentUser.OpenSubKey(@keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        regKey = LocalMachine.OpenSubKey(@keyPath, false);
                        break;
                }

                if (regKey != null)
                {
                    exists = regKey.GetValue(key) != null;
                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("RegistryUti::KeyExists exception = {0}", e));
            }

			if (!exists)
			{
				CalmeVo.LogError(String.Format("RegistryUtils::KeyExists exists = {0}, hive = {1}, keyPath = {2}, key = {3}", exists, hive.ToString(), keyPath, key));
			}
			return exists;
        }

        /// <summary>
        /// Matches only a child key named exactly subKey, ignoring case, so "Audio" does not
        /// match a subKey of "AudioDevice".
        /// </summary>
        public static bool SubKeyExists(Microsoft.Win32.RegistryHive  hive, string keyPath, string subKey)
        {
            bool exists = false;
            // Built but never read by the match below.
            string completeMatchSubkey = keyPath + "\\" + subKey;

            try
            {
                RegistryKey regKey = null;

                switch (hive)
                {
                    case Microsoft.Win32.RegistryHive.Users:
                        regKey = Users.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        regKey = CurrentUser.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        regKey = LocalMachine.OpenSubKey(keyPath, false);
                        break;
                    case Microsoft.Win32.RegistryHive.ClassesRoot:
                        regKey = ClassesRoot.OpenSubKey(keyPath, false);
                        break;
                }

                if (regKey != null)
                {
                    foreach (string subkey in regKey.GetSubKeyNames())
                    {
                        if (string.Equals(subKey, subkey, StringComparison.CurrentCultureIgnoreCase))
                        {
                            exists = true;
                            break;
                        }
                    }

                    regKey.Close();
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("RegistryUti::SubKeyExists exception = {0}", e));
            }

			if (!exists)
			{
				CalmeVo.LogError(String.Format("RegistryUtils::SubKeyExists exists = {0}, hive = {1}, keyPath = {2}, subKey = {3}", exists, hive.ToString(), keyPath, subKey));
			}
			return exists;
        }

        /// <summary>
        /// An unmatched hive falls back to LocalMachine; a missing dirPath makes OpenSubKey return
        /// null and GetSubKeyNames throw.
        /// </summary>
        public static List<string> GetDirSubKeyNames(Microsoft.Win32.RegistryHive registryHive, string dirPath)
        {
            try
            {
                RegistryKey rkHive = Registry.LocalMachine;

                switch (registryHive)
                {
                    case Microsoft.Win32.RegistryHive.ClassesRoot:
                        rkHive = Registry.ClassesRoot;
                        break;
                    case Microsoft.Win32.RegistryHive.CurrentUser:
                        rkHive = Registry.CurrentUser;
                        break;
                    case Microsoft.Win32.RegistryHive.LocalMachine:
                        rkHive = Registry.LocalMachine;
                        break;
                    case Microsoft.Win32.RegistryHive.Users:
                        rkHive = Registry.Users;
                        break;
                    case Microsoft.Win32.RegistryHive.PerformanceData:
                        rkHive = Registry.PerformanceData;
                        break;
                    case Microsoft.Win32.RegistryHive.CurrentConfig:
                        rkHive = Registry.CurrentConfig;
                        break;
                }

                RegistryKey rkSearch = rkHive.OpenSubKey(dirPath);
                return rkSearch.GetSubKeyNames().ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Searches under keyPath for keys holding valueName and returns the first relative path
        /// whose value equals defaultValue or contains its text, ignoring case; otherwise returns
        /// the last path tried, or "" if none.
        /// </summary>
        public static string GetRegistryFullPathByKeyValue<T>(Microsoft.Win32.RegistryHive registryHive, string keyPath, string valueName, T defaultValue)
        {
            try
            {
                string _registyPath = "";
                var pathes = RegeditFindFullPath(registryHive, keyPath, valueName, false);

                if (pathes.Count > 0)
                {
                    foreach (var path in pathes)
                    {
                        T result = defaultValue;
                        // Strips the "Hive\" prefix added by the search, e.g.
                        // "LocalMachine\SOFTWARE\A" becomes "SOFTWARE\A".
                        _registyPath = path.Replace(string.Format("{0}\\", registryHive.ToString()), "");
                        Read<T>(registryHive, _registyPath, valueName, ref result);
                        if (defaultValue.Equals(result) || result.ToString().ToLower().Contains(defaultValue.ToString().ToLower()))
                        {
                            return _registyPath;
                        }
                    }
                }
                return _registyPath;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 레지스트리 경로를 찾습니다.
        /// </summary>
        /// <param name="registryHive">레지스트리 하이브</param>
        /// <param name="path">레지스트리 경로</param>
        /// <param name="value">찾을 레지스트리 값</param>
        /// <param name="bAll">모든 경로를 반환할 것인지 여부</param>
        /// <returns></returns>
        public static List<string> RegeditFindFullPath(Microsoft.Win32.RegistryHive registryHive, string path, string value, bool bAll = false)
        {
            RegistryKey rkHive = Registry.LocalMachine;
            RegistryKey rkSearch = null;

            try
            {
				switch (registryHive)
				{
					case Microsoft.Win32.RegistryHive.ClassesRoot:
						rkHive = Registry.ClassesRoot;
						break;
					case Microsoft.Win32.RegistryHive.CurrentUser:
						rkHive = Registry.CurrentUser;
						break;
					case Microsoft.Win32.RegistryHive.LocalMachine:
						rkHive = Registry.LocalMachine;
						break;
					case Microsoft.Win32.RegistryHive.Users:
						rkHive = Registry.Users;
						break;
					case Microsoft.Win32.RegistryHive.PerformanceData:
						rkHive = Registry.PerformanceData;
						break;
					case Microsoft.Win32.RegistryHive.CurrentConfig:
						rkHive = Registry.CurrentConfig;
						break;
				}

				rkSearch = rkHive.OpenSubKey(path);
                List<string> parth    = new List<string>();
                parth.Add(registryHive.ToString());
                parth.Add(path);

                var result = new List<string>();
                RegeditFindFullPath(rkSearch, value, ref parth, ref result, bAll);

                return result;
            }
            catch (Exception)
            {
                return new List<string>();
            }
            finally
            {
                rkSearch?.Close();
                // Closes the static root key objects taken from Registry.
                rkHive.Close();
                rkSearch?.Dispose();
                rkHive.Dispose();
            }
        }

        /// <summary>
        /// path is a stack of name segments: each child is pushed before recursion and popped
        /// after, so currentPath always matches parent. Exceptions end the walk of this branch
        /// only, keeping results found so far.
        /// </summary>
        private static void RegeditFindFullPath(RegistryKey parent, string value, ref List<string> path, ref List<string> output, bool bAll = false)
        {
            try
            {
                var currentPath = string.Join(@"\", path.ToArray());
                foreach (var name in parent.GetValueNames())
                {
                    if (value == name)
                    {
                        output.Add(currentPath);
                    }
                }

                foreach (var sub in parent.GetSubKeyNames())
                {
                    // Child keys opened here are never closed.
                    var child = parent.OpenSubKey(sub);
                    if (child != null)
                    {
                        path.Add(sub);
                        RegeditFindFullPath(child, value, ref path, ref output, bAll);
                        path.RemoveAt(path.Count - 1);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

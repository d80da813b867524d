/*
 * Names the predefined Windows registry root handles by their handle values. Each has the high bit
 * set, so it fits into int only through an unchecked cast and becomes negative: 0x80000002 turns
 * into -2147483646.
 */
using SydaRex.Util.Definitions;
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using SysInfo = System.Environment;
using Microsoft.Win32;

namespace SydaRex.Util.Utils
{
    public enum RegistryHiveType
    {
        HKEY_CLASSES_ROOT = unchecked((int)(0x80000000)),
        HKEY_CURRENT_USER = unchecked((int)(0x80000001)),
        HKEY_LOCAL_MACHINE = unchecked((int)(0x80000002)),
        HKEY_USERS = unchecked((int)(0x80000003)),
        HKEY_PERFORMANCE_DATA = unchecked((int)(0x80000004)),
        HKEY_PERFORMANCE_TEXT = unchecked((int)(0x80000050)),
        HKEY_PERFORMANCE_NLSTEXT = unchecked((int)(0x80000060)),
        HKEY_CURRENT_CONFIG = unchecked((int)(0x80000005)),
        HKEY_DYN_DATA = unchecked((int)(0x80000006)),
        HKEY_CURRENT_USER_LOCAL_SETTINGS = unchecked((int)(0x80000007)),
    }

}

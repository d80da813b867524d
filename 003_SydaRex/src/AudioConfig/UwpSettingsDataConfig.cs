/*
 * Wraps one key of the app's LocalSettings as a typed value. Exists asks LocalSettings whether the
 * key is present, and once it has seen the key it keeps answering true without asking again. The
 * Value getter reads the stored object through GetValue only while Exists is true and otherwise
 * returns m_Value, which starts as null. Setting Value writes straight to LocalSettings through
 * SaveValue. Every settings call catches its exceptions and logs them with the key, so a failed
 * check reads as absent.
 */
using System;
using Windows.Storage;

using static SydaRex.Util.CalmeVo;

/// <summary>
/// UWP 내 Settings 데이터를 읽기/쓰기 할 수 있는 클래스 모음.
/// 설정 파일의 위치는 %LOCALAPPDATA%\Packages\ProgramFileName\Settings이다.
/// </summary>
namespace SydaRex.AudioConfig
{
    public class UwpSettingsDataConfig<T>
    {
        private bool m_IsUwp = false;
        private object m_Value = null;
        private bool m_Exists = false;

        //UWP UI 환경설정
        public UwpSettingsDataConfig(string key, bool isUwp = true)
        {
            m_IsUwp = isUwp;
            Key = key;
        }

        public bool Exists
        {
            get
            {
                // Only a positive result is cached: while the key is missing, each access asks
                // LocalSettings again, so a key saved later through Value is found by the next
                // check.
                if (!m_Exists)
                {
                    m_Exists = KeyExists();
                }

                return m_Exists;
            }
        }

        public string Key { get; }

        public object Value
        {
            get
            {
                // Each read while Exists is true fetches the stored object again rather than
                // reusing m_Value.
                if (Exists)
                {
                    m_Value = GetValue();
                }

                return m_Value;
            }
            set
            {
                // A null assignment is ignored, so this setter cannot clear or remove the key.
                if (value != null)
                {
                    SaveValue(value);
                }
            }
        }

        /// <summary>
        /// UWP LocalSettings 내 Key가 존재하는지 확인
        /// </summary>
        /// <returns></returns>
        private bool KeyExists()
        {
            bool returnValue = false;

            try
            {
                ApplicationDataContainer settings = ApplicationData.Current.LocalSettings;
                returnValue = settings.Values.ContainsKey(Key);
            }
            catch (Exception ex)
            {
                LogError("Exception: Key:" + Key + ", " + ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// UWP LocalSettings 내 Key가 존재하는지 확인
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool KeyExists(string key)
        {
            // Same check as the private overload, but for any key passed in, and it leaves this
            // instance's Key and cached m_Exists untouched.
            bool returnValue = false;

            try
            {
                ApplicationDataContainer settings = ApplicationData.Current.LocalSettings;
                returnValue = settings.Values.ContainsKey(key);
            }
            catch (Exception ex)
            {
                LogError("Exception: Key:" + key + ", " + ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Value GET Form UWP LocalSettings
        /// </summary>
        /// <returns></returns>
        private T GetValue()
        {
            object value = null;

            try
            {
                ApplicationDataContainer settings = ApplicationData.Current.LocalSettings;
                value = settings.Values[Key];
            }
            catch (Exception ex)
            {
                LogError("Exception: Key:" + Key + ", " + ex.Message);
            }

            // The cast to T happens outside the try, so a stored object of another type throws
            // InvalidCastException to the caller.
            return (T)value;
        }

        /// <summary>
        /// Key에 대한 Value를 UWP LocalSettings 에 저장
        /// </summary>
        /// <param name="value"></param>
        private void SaveValue(object value)
        {
            try
            {
                ApplicationDataContainer settings = ApplicationData.Current.LocalSettings;
                settings.Values[Key] = value;
            }
            catch (Exception ex)
            {
                LogError("Exception: Key:" + Key + ", " + ex.Message);
            }
        }

    }
}

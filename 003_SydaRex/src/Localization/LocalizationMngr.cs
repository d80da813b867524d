/*
 * Builds, once per process, the tables that link culture codes to display language names, choosing
 * which languages to register from ConfigMngr.TheMngr.SupportLanguage in the static constructor.
 * Every registration goes through AddLocal, which fills a culture-to-LocalInfo table, a
 * language-to-culture table and the ordered LanguageList of display names. Callers then turn a
 * display name into its culture with GetMappedCulture and a culture into its LocalInfo with
 * GetMappedLocalInfo. GetMappedLocalStr chains those two calls.
 */
using System.Collections.Generic;
using SydaRex.AudioConfig;

namespace SydaRex.Localization
{
    /// <summary>
    /// Defines your localization settings
    /// </summary>
    public partial class LocalInfo
    {
        /// <summary>
        /// Culture Name like : Chinese (Simplified)
        /// </summary>
        public string Culture = "";
    }

    /// <summary>
    /// Localization Manager
    /// </summary>    
    public class LocalizationMngr
    {
        public const string Local_Chinese = "zh-cn";
        public const string Local_English = "en-us";
        public const string Local_Korea = "ko-kr";
        public const string Local_Deutsch = "de-de";
        public const string Local_Japanese = "ja-jp";

        /// <summary>
        /// Keyed by lowercase culture code such as "zh-hk". The default comparer is case-sensitive,
        /// so lookups must also use lowercase.
        /// </summary>
        static Dictionary<string, LocalInfo> cultureLocalInfoPairs = new Dictionary<string, LocalInfo>();
        /// <summary>
        /// Keyed by display name, and holds only the first culture registered for each name, for
        /// example "English" -&gt; "en-us".
        /// </summary>
        static Dictionary<string, string> languageCulturePairs = new Dictionary<string, string>();
        static List<string> m_LanguageList = new List<string>();
        /// <summary>
        /// Returns the same list AddLocal appends to, so its order is the registration order: under
        /// Ch_En or All it reads English, 简体中文, 한글, 日本語.
        /// </summary>
        public static List<string> LanguageList
        {
            get { return m_LanguageList; }            
        }        

        /// <summary>
        /// Runs once, before the class is first used, so the configured SupportLanguage is read
        /// only at that point. A value that matches no case registers nothing, which leaves
        /// LanguageList empty and makes every lookup fail.
        /// </summary>
        static LocalizationMngr()
        {
            switch (ConfigMngr.TheMngr.SupportLanguage)
            {
                case SydaRex.AudioConfig.SupportLanguageType.Chinese:
                    AddLocal("zh-CN", Local_Chinese, "简体中文");
                    AddLocal("zh-SG", Local_Chinese, "简体中文");
                    AddLocal("zh-HK", Local_Chinese, "简体中文");
                    AddLocal("zh-TW", Local_Chinese, "简体中文");
                    break;
                case SydaRex.AudioConfig.SupportLanguageType.English:
                    AddLocal("en-US", Local_English, "English");
                    AddLocal("en-AU", Local_English, "English");
                    AddLocal("en-BZ", Local_English, "English");
                    AddLocal("en-CA", Local_English, "English");
                    AddLocal("en-IE", Local_English, "English");
                    AddLocal("en-IN", Local_English, "English");
                    AddLocal("en-PH", Local_English, "English");
                    AddLocal("en-SG", Local_English, "English");
                    AddLocal("en-ZA", Local_English, "English");
                    AddLocal("en-GB", Local_English, "English");
                    break;
                case SydaRex.AudioConfig.SupportLanguageType.Ch_En:
                    AddLocal("en-US", Local_English, "English");
                    AddLocal("en-AU", Local_English, "English");
                    AddLocal("en-BZ", Local_English, "English");
                    AddLocal("en-CA", Local_English, "English");
                    AddLocal("en-IE", Local_English, "English");
                    AddLocal("en-IN", Local_English, "English");
                    AddLocal("en-PH", Local_English, "English");
                    AddLocal("en-SG", Local_English, "English");
                    AddLocal("en-ZA", Local_English, "English");
                    AddLocal("en-GB", Local_English, "English");
                    AddLocal("zh-CN", Local_Chinese, "简体中文");
                    AddLocal("zh-SG", Local_Chinese, "简体中文");
                    AddLocal("zh-HK", Local_Chinese, "简体中文");
                    AddLocal("zh-TW", Local_Chinese, "简体中文");
                    AddLocal("ko-KR", Local_Korea, "한글");
                    AddLocal("ja-JP", Local_Japanese, "日本語");
                    // Both "ja-jp" and bare "ja" get a LocalInfo entry, but "日本語" maps only to
                    // "ja-jp", because that one is added first.
                    AddLocal("ja", Local_Japanese, "日本語");
                    break;
                case SydaRex.AudioConfig.SupportLanguageType.All:
                    AddLocal("en-US", Local_English, "English");
                    AddLocal("en-AU", Local_English, "English");
                    AddLocal("en-BZ", Local_English, "English");
                    AddLocal("en-CA", Local_English, "English");
                    AddLocal("en-IE", Local_English, "English");
                    AddLocal("en-IN", Local_English, "English");
                    AddLocal("en-PH", Local_English, "English");
                    AddLocal("en-SG", Local_English, "English");
                    AddLocal("en-ZA", Local_English, "English");
                    AddLocal("en-GB", Local_English, "English");
                    AddLocal("zh-CN", Local_Chinese, "简体中文");
                    AddLocal("zh-SG", Local_Chinese, "简体中文");
                    AddLocal("zh-HK", Local_Chinese, "简体中文");
                    AddLocal("zh-TW", Local_Chinese, "简体中文");
                    AddLocal("ko-KR", Local_Korea, "한글");
                    AddLocal("ja-JP", Local_Japanese, "日本語");
                    AddLocal("ja", Local_Japanese, "日本語");
                    break;
            }            
        }
        /// <summary>
        /// Lowercases the culture and the mapped code, then registers the culture only if it is not
        /// already present, so the first call for a culture wins. The display name is mapped and
        /// appended to LanguageList only on its first appearance, so later cultures of the same
        /// language add no duplicate.
        /// </summary>
        private static void AddLocal(string culture, string mapped, string language)
        {
            culture = culture.ToLower();
            mapped = mapped.ToLower();
            LocalInfo info = new LocalInfo(culture, mapped, language);
            if (!cultureLocalInfoPairs.ContainsKey(culture) )
            {
                cultureLocalInfoPairs.Add(culture, info);
            }

            if (!languageCulturePairs.ContainsKey(language))
            {
                languageCulturePairs.Add(language, culture);
                LanguageList.Add(language);
            }
        }

        public static LocalInfo GetMappedLocalInfo(string culture)
        {
            LocalInfo info = null;
            // Null or empty input returns null without touching the table. An unknown or
            // non-lowercase culture also returns null, because TryGetValue leaves info at its
            // default.
            if (!string.IsNullOrEmpty(culture))
            {
                cultureLocalInfoPairs.TryGetValue(culture, out info);
            }
            return info;
        }

        /// <summary>
        /// Returns string.Empty for null or empty input, but null for a non-empty name that is not
        /// in the table, since a failed TryGetValue overwrites culture with null.
        /// </summary>
        public static string GetMappedCulture(string language)
        {
            string culture = string.Empty;
            if (!string.IsNullOrEmpty(language))
            {
                if (languageCulturePairs.TryGetValue(language, out culture))
                {
                    return culture;
                }
            }
            return culture;
        }

        public static string GetMappedLocalStr(string language)
        {
            string culture = GetMappedCulture(language);
            // The culture from GetMappedCulture is already lowercase, so it matches the table
            // keys. The language must be a registered display name, because an unknown one yields
            // a null LocalInfo that is then dereferenced.
            return GetMappedLocalInfo(culture).MappedLocalName;
        }
    }
}

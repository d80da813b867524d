/*
 * Holds three plain strings describing one locale: a culture name, a mapped local name and a
 * language. The constructor fills them, and the properties store and return them with no checks,
 * so null or empty values are kept as given.
 */
namespace SydaRex.Localization
{
    public partial class LocalInfo
    {
        private string m_CultureName = null;
        private string m_Language = null;
        private string m_MappedLocalName = null;
        /// <summary>
        /// The culture argument is stored twice, once as CultureName and once through Culture, so
        /// both start with the same value.
        /// </summary>
        public LocalInfo(string culture, string mappedLocal, string language)
        {
            this.CultureName = culture;
            this.Culture = culture;
            this.Language = language;
            this.MappedLocalName = mappedLocal;
        }
        public string CultureName
        {
            get => this.m_CultureName;
            set => this.m_CultureName = value;
        }
        public string Language
        {
            get => this.m_Language;
            set => this.m_Language = value;
        }

        public string MappedLocalName
        {
            get => this.m_MappedLocalName;
            set => this.m_MappedLocalName = value;
        }
    }
}

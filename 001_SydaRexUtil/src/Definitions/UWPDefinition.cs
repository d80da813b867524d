namespace SydaRex.Util.Definitions
{
    /// <summary>
    /// Registry locations read for driver and app details.
    /// </summary>
    public class UWPDefinition
    {
		public const string RegUwpPath = @"SOFTWARE\Nortazo\UWP";
		public const string RegUwpAgcValueName = "AGCStatus";
        public const string RegUwpManufacturerValueName = "ManufacturerName";


        /// <summary>
        /// The GUID names the device class key for sound, video and game controllers.
        /// </summary>
        public const string RegDriverPath = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e96c-e325-11ce-bfc1-08002be10318}";
		public const string RegDriverCompanyKeyName = "CompanyName";
		/// <summary>
		/// Expected company name, used as a match value when searching for the driver key.
		/// </summary>
		public const string RegDriverCompanyDefaultValue = "Nortazo";
        public const string RegDriverVersionKeyName = "DriverVersion";
    }
}

// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// Library-wide settings.
    /// </summary>
    public static class SpreadsheetInfo
    {
        /// <summary>
        /// The key last given to <see cref="SetLicense"/>; the stand-in has no licensing and checks nothing.
        /// </summary>
        public static string LicenseKey { get; private set; }

        /// <summary>
        /// Keeps the key.
        /// </summary>
        public static void SetLicense(string licenseKey)
        {
            LicenseKey = licenseKey;
        }
    }
}

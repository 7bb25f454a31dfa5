// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// Library-wide settings.
    /// </summary>
    public static class SpreadsheetInfo
    {
        /// <summary>
        /// Takes the library key; the stand-in has no licensing and checks nothing.
        /// </summary>
        public static void SetLicense(string licenseKey)
        {
        }
    }
}

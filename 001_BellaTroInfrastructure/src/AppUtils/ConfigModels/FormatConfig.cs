/*
 * String format templates read from appSettings keys "Format.<property>"; because they are
 * strings, a missing key leaves the property null instead of failing the load, unlike the int,
 * bool and Color settings.
 */
namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    public class FormatConfig
    {
        public string RangeDisplayFormat { get; set; }

        public string RangeFormat { get; set; }

        public string SettingLevelsFormat { get; set; }

        public string FormulaFormat { get; set; }

        public string RangeLocationFormat { get; set; }

        public string FullCellLocationFormat { get; set; }

        public string DashboardPageFormat { get; set; }

        public string KeyIndicatorsFormat { get; set; }

        public string ResetPasswordLinkFormat { get; set; }

        public string CompleteRegistrationLinkFormat { get; set; }

        public string DownloadWorkbookExcelReportLinkFormat { get; set; }
    }
}

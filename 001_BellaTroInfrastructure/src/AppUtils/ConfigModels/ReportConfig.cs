/*
 * Carries report settings as a plain mutable object: thirty-one string values and five int values,
 * each exposed through a get/set property over its own private field. Nothing here reads, combines
 * or checks the values; every rule about them lies with the code that fills or reads the object.
 */
namespace BellaTro.Infrastructure.AppUtils.ConfigModels
{
    public class ReportConfig
    {
        /// <summary>
        /// String fields start as null, so any name or format left out of configuration reads back
        /// as null, not as an empty string; code that concatenates or formats with these values has
        /// to allow for that.
        /// </summary>
        private string _listExcelReportNameFormat;
        private string _hiddenCellHyperlinkComment;
        private string _mappingExcelReportNameFormat;
        private string _excelReportTemplate;
        /// <summary>
        /// Both limits here are plain ints that default to 0; the class accepts zero or negative
        /// values as given and enforces no bound, so what a 0 or negative limit means is decided by
        /// the code that reads it.
        /// </summary>
        private int _maximumReportingWorksheets;
        private int _maxNumberOfAffectedCellsGroupOperation;
        /// <summary>
        /// The worksheet name settings are stored exactly as supplied; nothing trims them or
        /// compares them with MaximumWorksheetNameLength, so a name longer than that limit is kept
        /// as is.
        /// </summary>
        private string _legendWorksheetName;
        private string _worksheetConstantsNameFormat;
        private string _allRisksWorksheetTemplateName;
        private string _worksheetColorTemplateName;
        private string _allConstantsTemplate;
        private string _allConstantsWorksheetName;
        private string _allUniqueFormulasWorksheetTemplate;
        private string _allUniqueFormulasWorksheetName;
        private string _allRisksWorksheetName;
        private string _constantsWorksheetTemplateName;
        private string _outputReportFormat;
        /// <summary>
        /// DefaultStartRowIndex is 0 when unset; whether rows count from 0 or 1 is not fixed by
        /// this class.
        /// </summary>
        private int _defaultStartRowIndex;
        /// <summary>
        /// MaximumWorksheetNameLength is only stored; this class never uses it to cut any of its
        /// own name strings.
        /// </summary>
        private int _maximumWorksheetNameLength;
        private string _excelReportCommentAuthorName;
        /// <summary>
        /// The Format-suffixed fields hold strings only; this class applies none of them, so any
        /// placeholders they contain are not checked against anything here.
        /// </summary>
        private string _worksheetReferencesFormat;
        private string _worksheetUniqueFormulaFormat;
        private string _worksheetRiskFormat;
        private string _worksheetCellMappingFormat;
        private string _specialWorksheetNameFullCellLocationFormat;
        /// <summary>
        /// ExternalWorkbookPlaceholder and NotApplicable are separate strings with no default text,
        /// so an unset value is null rather than any fallback.
        /// </summary>
        private string _externalWorkbookPlaceholder;
        private string _notApplicable;
        private string _regularWorksheetNameHyperlinkFormat;
        private string _specialWorksheetNameHyperlinkFormat;
        private string _riskDetailFormat;
        /// <summary>
        /// The input and output reference headers are independent settings; setting one does not
        /// change the other.
        /// </summary>
        private string _inputReferenceHeader;
        private string _outputReferenceHeader;
        private string _numberStyleCellLocation;
        /// <summary>
        /// MaximumFilesizeForDirectRequest is an int, so it can hold at most int.MaxValue
        /// (2,147,483,647); the unit is not fixed by this class.
        /// </summary>
        private int _maximumFilesizeForDirectRequest;
        private string _summaryPdfReportNameFormat;
        private string _detailedPdfReportNameFormat;

        /// <summary>
        /// Every property below is a direct pass-through: get returns the field and set overwrites
        /// it, with no event or check.
        /// </summary>
        public string ListExcelReportNameFormat
        {
            get { return _listExcelReportNameFormat; }
            set { _listExcelReportNameFormat = value; }
        }
        public string HiddenCellHyperlinkComment
        {
            get { return _hiddenCellHyperlinkComment; }
            set { _hiddenCellHyperlinkComment = value; }
        }
        public string MappingExcelReportNameFormat
        {
            get { return _mappingExcelReportNameFormat; }
            set { _mappingExcelReportNameFormat = value; }
        }
        public string ExcelReportTemplate
        {
            get { return _excelReportTemplate; }
            set { _excelReportTemplate = value; }
        }
        /// <summary>
        /// A value assigned here is visible through the getter at once; there is no caching or
        /// derived state to keep in step.
        /// </summary>
        public int MaximumReportingWorksheets
        {
            get { return _maximumReportingWorksheets; }
            set { _maximumReportingWorksheets = value; }
        }
        /// <summary>
        /// Holds the count as set; nothing here relates it to MaximumReportingWorksheets or to any
        /// other limit.
        /// </summary>
        public int MaxNumberOfAffectedCellsGroupOperation
        {
            get { return _maxNumberOfAffectedCellsGroupOperation; }
            set { _maxNumberOfAffectedCellsGroupOperation = value; }
        }
        public string LegendWorksheetName
        {
            get { return _legendWorksheetName; }
            set { _legendWorksheetName = value; }
        }
        public string WorksheetConstantsNameFormat
        {
            get { return _worksheetConstantsNameFormat; }
            set { _worksheetConstantsNameFormat = value; }
        }
        public string AllRisksWorksheetTemplateName
        {
            get { return _allRisksWorksheetTemplateName; }
            set { _allRisksWorksheetTemplateName = value; }
        }
        public string WorksheetColorTemplateName
        {
            get { return _worksheetColorTemplateName; }
            set { _worksheetColorTemplateName = value; }
        }
        public string AllConstantsTemplate
        {
            get { return _allConstantsTemplate; }
            set { _allConstantsTemplate = value; }
        }
        public string AllConstantsWorksheetName
        {
            get { return _allConstantsWorksheetName; }
            set { _allConstantsWorksheetName = value; }
        }
        public string AllUniqueFormulasWorksheetTemplate
        {
            get { return _allUniqueFormulasWorksheetTemplate; }
            set { _allUniqueFormulasWorksheetTemplate = value; }
        }
        public string AllUniqueFormulasWorksheetName
        {
            get { return _allUniqueFormulasWorksheetName; }
            set { _allUniqueFormulasWorksheetName = value; }
        }
        public string AllRisksWorksheetName
        {
            get { return _allRisksWorksheetName; }
            set { _allRisksWorksheetName = value; }
        }
        public string ConstantsWorksheetTemplateName
        {
            get { return _constantsWorksheetTemplateName; }
            set { _constantsWorksheetTemplateName = value; }
        }

        /// <summary>
        /// OutputReportFormat is free text, with no list of allowed values in this class.
        /// </summary>
        public string OutputReportFormat
        {
            get { return _outputReportFormat; }
            set { _outputReportFormat = value; }
        }

        public int DefaultStartRowIndex
        {
            get { return _defaultStartRowIndex; }
            set { _defaultStartRowIndex = value; }
        }

        public int MaximumWorksheetNameLength
        {
            get { return _maximumWorksheetNameLength; }
            set { _maximumWorksheetNameLength = value; }
        }

        public string ExcelReportCommentAuthorName
        {
            get { return _excelReportCommentAuthorName; }
            set { _excelReportCommentAuthorName = value; }
        }

        public string WorksheetReferencesFormat
        {
            get { return _worksheetReferencesFormat; }
            set { _worksheetReferencesFormat = value; }
        }

        public string WorksheetUniqueFormulaFormat
        {
            get { return _worksheetUniqueFormulaFormat; }
            set { _worksheetUniqueFormulaFormat = value; }
        }

        public string WorksheetRiskFormat
        {
            get { return _worksheetRiskFormat; }
            set { _worksheetRiskFormat = value; }
        }

        public string WorksheetCellMappingFormat
        {
            get { return _worksheetCellMappingFormat; }
            set { _worksheetCellMappingFormat = value; }
        }

        public string SpecialWorksheetNameFullCellLocationFormat
        {
            get { return _specialWorksheetNameFullCellLocationFormat; }
            set { _specialWorksheetNameFullCellLocationFormat = value; }
        }

        public string ExternalWorkbookPlaceholder
        {
            get { return _externalWorkbookPlaceholder; }
            set { _externalWorkbookPlaceholder = value; }
        }

        /// <summary>
        /// NotApplicable is not a flag but a string value; it can be null, empty or any text.
        /// </summary>
        public string NotApplicable
        {
            get { return _notApplicable; }
            set { _notApplicable = value; }
        }

        public string RegularWorksheetNameHyperlinkFormat
        {
            get { return _regularWorksheetNameHyperlinkFormat; }
            set { _regularWorksheetNameHyperlinkFormat = value; }
        }

        public string SpecialWorksheetNameHyperlinkFormat
        {
            get { return _specialWorksheetNameHyperlinkFormat; }
            set { _specialWorksheetNameHyperlinkFormat = value; }
        }

        public string RiskDetailFormat
        {
            get { return _riskDetailFormat; }
            set { _riskDetailFormat = value; }
        }

        public string InputReferenceHeader
        {
            get { return _inputReferenceHeader; }
            set { _inputReferenceHeader = value; }
        }

        public string OutputReferenceHeader
        {
            get { return _outputReferenceHeader; }
            set { _outputReferenceHeader = value; }
        }

        public string NumberStyleCellLocation
        {
            get { return _numberStyleCellLocation; }
            set { _numberStyleCellLocation = value; }
        }

        public int MaximumFilesizeForDirectRequest
        {
            get { return _maximumFilesizeForDirectRequest; }
            set { _maximumFilesizeForDirectRequest = value; }
        }

        public string SummaryPdfReportNameFormat
        {
            get { return _summaryPdfReportNameFormat; }
            set { _summaryPdfReportNameFormat = value; }
        }

        /// <summary>
        /// The two PDF name formats are kept apart from ListExcelReportNameFormat and
        /// MappingExcelReportNameFormat; no property falls back to another when unset.
        /// </summary>
        public string DetailedPdfReportNameFormat
        {
            get { return _detailedPdfReportNameFormat; }
            set { _detailedPdfReportNameFormat = value; }
        }
    }
}

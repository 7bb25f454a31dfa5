/*
 * Fills the spreadsheet model from the GemBox workbook held in the ExternalPartyFilesContainer.
 * ProcessWorkbook sets metadata from document properties and file-system data, prepares the
 * external file lookup, rebuilds the worksheet list from the GemBox sheets and builds the named
 * range lookup. ProcessWorksheet finds each model sheet's GemBox counterpart by the names
 * ProcessWorkbook assigned and hands it to the worksheet's own update. Both methods log exceptions
 * instead of throwing them.
 */
using System;
using GemBox.Spreadsheet;
using Fenravio.BellaTro.DataModel;
using Fenravio.BellaTro.SmellAnalyzer.DataModel;
using NLog;
using BellaTro.Domain.Workbook;
using BellaTro.Infrastructure.FileOperation;
using System.IO;
using System.Linq;
using BellaTro.Infrastructure.AppUtils;

namespace Fenravio.BellaTro.SmellAnalyzer.Preprocessors
{
    public class GemboxPreprocessor : IPreprocessor
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public void ProcessWorkbook(Spreadsheet spreadsheet, ExternalPartyFilesContainer container, PreprocessingConfig config = null)
        {
            // All steps share one try block, so an early failure, such as the ArgumentException
            // for an unsupported extension, skips the worksheet rebuild and the named ranges and
            // is only logged.
            try
            {
                ExtractSpreadsheetMetadata(spreadsheet, container, spreadsheet.FullFilename());
                spreadsheet.InitializeExternalFilesLookup();
                /* Add sheet names to the worksheets */
                spreadsheet.Worksheets.Clear();
                // Worksheets are rebuilt from the GemBox workbook, with Rank set to each sheet's
                // one-based position, as Excel numbers the sheet parts.
                for (int i = 0; i < container.GemboxWorkbook.Worksheets.Count; i++)
                    spreadsheet.Worksheets.Add(new Worksheet(spreadsheet, null) { Name = container.GemboxWorkbook.Worksheets[i].Name, Rank = i + 1 });
                // Named ranges are built after the sheet list has been rebuilt.
                spreadsheet.CreateNamedRangeLookup(container.GemboxWorkbook);
            }
            catch (Exception e)
            {
                Log.Error("Gembox workbook preprocessing failed for [Workbook: {0}] with [Exception: {1}]", spreadsheet.Filename, e);
            }
        }

        public void ProcessWorksheet(Worksheet worksheet, ExternalPartyFilesContainer container, PreprocessingConfig config = null)
        {
            try
            {
                Log.Trace("[Processing: {0}] with [Index: {1}].", worksheet.Name, worksheet.Rank);
                ExcelWorksheet gemboxWorksheet = container.GemboxWorkbook.Worksheets.FirstOrDefault(x => x.Name == worksheet.Name);
                // Without a config, AnalyzeAllSiblings is false and ExtractPrecedentsForSiblings
                // is true; a sheet missing from the GemBox workbook is passed on as null.
                worksheet.UpdateWorksheet(gemboxWorksheet, config != null && config.AnalyzeAllSiblings, config == null || config.ExtractPrecedentsForSiblings);
            }
            catch (Exception e)
            {
                Log.Error("Gembox worksheet preprocessing failed for [Worksheet: {0}] with [Exception: {1}]", worksheet.Name, e);
            }
        }

        public string ExtractDocumentProperty(ExcelFile file, BuiltInDocumentProperties property)
        {
            // Returns null when the built-in property is absent instead of throwing on the
            // dictionary lookup.
            return file.DocumentProperties.BuiltIn.ContainsKey(property) ? file.DocumentProperties.BuiltIn[property] : null;
        }

        /// <summary>
        /// Picks the configured creation-date index by file extension; the match is an exact string
        /// comparison, and any other extension throws ArgumentException.
        /// </summary>
        public int GetSpreadsheetCreationDateIndex(string filename)
        {
            string dataExtension = FileManagementUtil.GetFileExtension(filename);
            if (dataExtension == AppWideConfig.AppGeneralConfig.XLSXExtension)
            {
                return AppWideConfig.AppGeneralConfig.CreationDateXLSXFileIndex;
            }
            else if (dataExtension == AppWideConfig.AppGeneralConfig.XLSExtension)
            {
                return AppWideConfig.AppGeneralConfig.CreationDateXLSFileIndex;
            }
            else if (dataExtension == AppWideConfig.AppGeneralConfig.XLSMExtension)
            {
                return AppWideConfig.AppGeneralConfig.CreationDateXLSMFileIndex;
            }
            else if (dataExtension == AppWideConfig.AppGeneralConfig.XLSBExtension)
            {
                return AppWideConfig.AppGeneralConfig.CreationDateXLSBFileIndex;
            }
            throw new System.ArgumentException("The file type is not supported.");
        }

        public void ExtractSpreadsheetMetadata(Spreadsheet spreadsheet, ExternalPartyFilesContainer container, string filePath)
        {
            // FileInfo reads the file on disk; Length throws if the file does not exist, which
            // ProcessWorkbook catches and logs.
            var dataModel = new FileInfo(filePath);

            // Document properties missing from the file stay null; dates and size come from the
            // file system, the creation date read by FileManagementUtil at the index chosen for
            // the file type.
            spreadsheet.Metadata = new WorkbookMetadata
            {
                /* Extract document properties */
                Authors = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Author), 
                Title = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Title),
                Categories = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Category), 
                Comment = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Comments), 
                Subject = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Subject), 
                Status = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.ContentStatus), 
                LastModifiedBy = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.LastAuthor), 
                Company = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Company), 
                HyperlinkBase = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.HyperlinkBase), 
                Manager = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Manager), 
                Tags = ExtractDocumentProperty(container.GemboxWorkbook, BuiltInDocumentProperties.Keywords), 
                
                /* Extract filesystem properties*/
                LastModifiedDate = dataModel.LastWriteTime,
                CreatedDate = FileManagementUtil.ExtractFileDateProperty(dataModel.DirectoryName, dataModel.Name,
                    GetSpreadsheetCreationDateIndex(dataModel.Name)),
                Filesize = dataModel.Length
            };
        }
    }
}

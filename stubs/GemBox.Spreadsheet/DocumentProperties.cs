// Stand-in for the GemBox.Spreadsheet library, working on NPOI.

using System;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// The built-in document properties a workbook can have.
    /// </summary>
    public enum BuiltInDocumentProperties
    {
        Author,
        Title,
        Category,
        Comments,
        Subject,
        ContentStatus,
        LastAuthor,
        Company,
        HyperlinkBase,
        Manager,
        Keywords
    }

    /// <summary>
    /// A workbook's document properties, read when it is loaded.
    /// </summary>
    public class DocumentProperties
    {
        internal DocumentProperties(IWorkbook workbook)
        {
            BuiltIn = new Dictionary<BuiltInDocumentProperties, string>();
            Map(workbook, (key, get, set) =>
            {
                var value = get();
                if (!string.IsNullOrEmpty(value))
                {
                    BuiltIn[key] = value;
                }
            });
        }

        /// <summary>
        /// The built-in properties the file has, by kind; absent ones have no key.
        /// </summary>
        public Dictionary<BuiltInDocumentProperties, string> BuiltIn { get; }

        /// <summary>
        /// Writes the built-in properties into another workbook.
        /// </summary>
        internal void WriteTo(IWorkbook workbook)
        {
            if (workbook is HSSFWorkbook hssf && hssf.SummaryInformation == null)
            {
                hssf.CreateInformationProperties();
            }
            Map(workbook, (key, get, set) =>
            {
                if (BuiltIn.TryGetValue(key, out var value))
                {
                    set(value);
                }
            });
        }

        /// <summary>
        /// Hands each property of the workbook's format, with its getter and setter, to the visitor.
        /// </summary>
        private static void Map(IWorkbook workbook, Action<BuiltInDocumentProperties, Func<string>, Action<string>> visit)
        {
            if (workbook is XSSFWorkbook xssf)
            {
                var core = xssf.GetProperties().CoreProperties;
                var extended = xssf.GetProperties().ExtendedProperties.GetUnderlyingProperties();
                visit(BuiltInDocumentProperties.Author, () => core.Creator, v => core.Creator = v);
                visit(BuiltInDocumentProperties.Title, () => core.Title, v => core.Title = v);
                visit(BuiltInDocumentProperties.Category, () => core.Category, v => core.Category = v);
                visit(BuiltInDocumentProperties.Comments, () => core.Description, v => core.Description = v);
                visit(BuiltInDocumentProperties.Subject, () => core.Subject, v => core.Subject = v);
                visit(BuiltInDocumentProperties.ContentStatus, () => core.ContentStatus, v => core.ContentStatus = v);
                visit(BuiltInDocumentProperties.LastAuthor, () => core.LastModifiedByUser, v => core.LastModifiedByUser = v);
                visit(BuiltInDocumentProperties.Keywords, () => core.Keywords, v => core.Keywords = v);
                visit(BuiltInDocumentProperties.Company, () => extended.Company, v => extended.Company = v);
                visit(BuiltInDocumentProperties.Manager, () => extended.Manager, v => extended.Manager = v);
                visit(BuiltInDocumentProperties.HyperlinkBase, () => extended.HyperlinkBase, v => extended.HyperlinkBase = v);
            }
            else if (workbook is HSSFWorkbook hssf)
            {
                var summary = hssf.SummaryInformation;
                var document = hssf.DocumentSummaryInformation;
                if (summary != null)
                {
                    visit(BuiltInDocumentProperties.Author, () => summary.Author, v => summary.Author = v);
                    visit(BuiltInDocumentProperties.Title, () => summary.Title, v => summary.Title = v);
                    visit(BuiltInDocumentProperties.Comments, () => summary.Comments, v => summary.Comments = v);
                    visit(BuiltInDocumentProperties.Subject, () => summary.Subject, v => summary.Subject = v);
                    visit(BuiltInDocumentProperties.LastAuthor, () => summary.LastAuthor, v => summary.LastAuthor = v);
                    visit(BuiltInDocumentProperties.Keywords, () => summary.Keywords, v => summary.Keywords = v);
                }
                if (document != null)
                {
                    visit(BuiltInDocumentProperties.Category, () => document.Category, v => document.Category = v);
                    visit(BuiltInDocumentProperties.ContentStatus, () => document.ContentStatus, v => document.ContentStatus = v);
                    visit(BuiltInDocumentProperties.Company, () => document.Company, v => document.Company = v);
                    visit(BuiltInDocumentProperties.Manager, () => document.Manager, v => document.Manager = v);
                }
            }
        }
    }
}

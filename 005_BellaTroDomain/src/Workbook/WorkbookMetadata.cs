/*
 * Holds a workbook's document properties as text, with its dates, size and the version that saved
 * it; every property is settable and unchecked.
 */
using System;

namespace BellaTro.Domain.Workbook
{
    /// <summary>
    /// Document properties of a workbook and facts about its file.
    /// </summary>
    public class WorkbookMetadata
    {
        public string Authors { get; set; }

        public string Title { get; set; }

        public string Categories { get; set; }

        public string Comment { get; set; }

        public string Subject { get; set; }

        public string Status { get; set; }

        public string LastModifiedBy { get; set; }

        public string Company { get; set; }

        public string HyperlinkBase { get; set; }

        public string Manager { get; set; }

        public string Tags { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public DateTime CreatedDate { get; set; }

        public long Filesize { get; set; }

        /// <summary>
        /// Undefined, the first member, is the value until one is set.
        /// </summary>
        public SpreadsheetApplicationType SpreadsheetAppVersion { get; set; }
    }
}

/*
 * Data sent with a processed-workbook notification: the spreadsheet model and the smells found in
 * it.
 */
using System.Collections.Generic;
using Fenravio.BellaTro.DataModel;
using BellaTro.Domain;
using BellaTro.Domain.Workbook;

namespace Fenravio.BellaTro.SmellAnalyzer.DTO
{
    public class WorkbookProcessedEventPayload
    {
        public Spreadsheet Workbook { get; set; }
        public List<Smell> Smells { get; set; }
    }
}

/*
 * Names of spreadsheet functions as upper-case strings that other code can compare formula text
 * against. These are static fields rather than constants, so an assignment changes them for every
 * user.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.DataModel
{
    public static class ExcelFunctions
    {
        public static string LOOKUP = "LOOKUP";
        public static string VLOOKUP = "VLOOKUP";
        public static string HLOOKUP = "HLOOKUP";
        public static string SUMIF = "SUMIF";
        public static string INDEX = "INDEX";
        public static string MATCH = "MATCH";
        public static string COUNT = "COUNT";
        public static string COUNTA = "COUNTA";
        public static string COUNTIF = "COUNTIF";
        public static string SUM = "SUM";
        public static string SUBTOTAL = "SUBTOTAL";
    }
}

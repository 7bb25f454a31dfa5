/*
 * Arithmetic operator symbols of spreadsheet formulas, held as assignable static strings.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.DataModel
{
    public static class ExcelOperators
    {
        public static string PLUS = "+";
        public static string MINUS = "-";
        public static string MULTIPLICATION = "*";
        public static string DIVISION = "/";
    }
}

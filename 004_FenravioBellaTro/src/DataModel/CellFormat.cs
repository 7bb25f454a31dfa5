/*
 * Holds display format details for a cell: the number-format string given at construction, colour
 * and condition text, date-order flags, a decimal count and a currency symbol, with FormatType
 * starting at None.
 */
namespace Fenravio.BellaTro.DataModel
{
	public class CellFormat
	{
		public string ColorUsed = "";
		public string ConditionUsed = "";
		public bool DayFirst = false;
		public bool MonthFirst = false;
		public int NumberOfDecimals;
		public string MonetarySymbol;

		private FormatType formatType;
		public string NumberFormat = "";

	    public CellFormat(string numberFormat)
	    {
	        this.NumberFormat = numberFormat;
	        this.FormatType = FormatType.None;
	    }

	    public FormatType FormatType
	    {
	        get { return formatType; }
	        set { formatType = value; }
	    }
	}
}

/*
 * Generic cell value kinds: empty, number, text, date or boolean.
 */
namespace Fenravio.BellaTro.DataModel
{
	public enum GenericDataType
	{
		Empty,

		Number,

		Text,

		Date,
		
		Boolean
	}
}

/*
 * Classifies a cell's content as data, formula, empty or unknown.
 */
namespace Fenravio.BellaTro.DataModel
{
	public enum CellType
	{
		Data,

		Formula,

		Empty,

		Unknown
	}
}

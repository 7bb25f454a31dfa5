/*
 * Kinds of cell connection: formula, clone, near-miss clone or opposite.
 */
namespace Fenravio.BellaTro.DataModel
{
	public enum ConnectionType
	{
		Formula,

		Clone,

		NearMissClone,

		Opposite
	}
}

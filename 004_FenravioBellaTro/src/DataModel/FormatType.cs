/*
 * Cell number formats, ranging from None and Standard to Custom.
 */
namespace Fenravio.BellaTro.DataModel
{
	public enum FormatType
	{
		None,

		Standard,

		Number,

		Scientific,

		Currency,

		Date,

		Percentage,

		Text,

		Custom
	}
}

/*
 * Distinguishes file, registry and operation statistics.
 */
namespace RalriNia.Model.Enums
{
	public enum StatisticsMode
	{
		isFile,
		isRegistry,
		isOperation
	}
}

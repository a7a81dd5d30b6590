/*
 * A two-state mode value: Analize or Clearing.
 */
using RalriNia.Model.Enums;

namespace RalriNia.Model.Garbage
{
	public enum GaldeVexMode
	{
		Analize,
		Clearing
	}
}

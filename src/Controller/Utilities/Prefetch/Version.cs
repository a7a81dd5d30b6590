/*
 * Each member pairs a numeric value with the Windows releases named in its Description attribute
 * from System.ComponentModel.
 */
using System.ComponentModel;

namespace RalriNia.Controller.Utilities.Prefetch
{
	public enum Version
	{
		[Description("Windows XP or Windows Server 2003")]
		WinXpOrWin2K3 = 17,

		[Description("Windows Vista or Windows 7")]
		VistaOrWin7 = 23,

		[Description("Windows 8.0, Windows 8.1, or Windows Server 2012(R2)")]
		Win8xOrWin2012x = 26,

		[Description("Windows 10 or Windows 11")]
		Win10OrWin11 = 30
	}
}

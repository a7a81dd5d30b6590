/*
 * Small enumerations for the cleaner menu, check states, yes/no answers and sorting. DeleteMode is
 * what YandexBrowser passes to FileUtility.DeleteByPath for each target.
 */
namespace RalriNia.Model.Enums
{
	public enum EnumCleanerMenu
	{
		SmartScan,
		WindowsTrash,
		Browsers,
		Mails,
		Downloads,
		Recycle
	}


	public enum EnumMenuCheck
	{
		AllIsChecked,
		AllIsNotChecked,
		Recommended,
		UserChoice
	}


	public enum EnumAnswerToQuestion
	{
		Yes,
		No
	}


	public enum DeleteMode
	{
		deleteFile,
		deleteDirectory,
		clearDirectory,
		clearFilesInDir,
		glob
	}


	public enum SortField
	{
		Name,
		TotalSize
	}


	public enum SortOrder
	{
		Ascending,
		Descending
	}
}

/*
 * A debug console component that lists itself as a category of commands.
 */
using System.Collections.Generic;

public interface IDebugConsoleModule
{
	string NameAsCategory { get; }

	bool RelevantAsCategory();

	/// <summary>
	/// Commands added to the ones the console's JSON files list for this category.
	/// </summary>
	List<string> GetCommands();
}

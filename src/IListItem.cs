/*
 * Declares a list item that has a settable Name.
 */
namespace FileRecovery
{
	public interface IListItem
	{
		string Name { get; set; }
	}
}

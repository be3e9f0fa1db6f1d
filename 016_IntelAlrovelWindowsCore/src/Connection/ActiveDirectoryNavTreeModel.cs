/*
 * Declares an empty model class with no members or behavior.
 */
namespace Intel.Alrovel.Windows.Core.Connection
{
	public class ActiveDirectoryNavTreeModel
	{
	}
}

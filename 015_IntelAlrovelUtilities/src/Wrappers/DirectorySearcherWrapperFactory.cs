/*
 * Creates a DirectorySearcherWrapper around a new default DirectorySearcher on each call.
 */
using System.DirectoryServices;

namespace Intel.Alrovel.Utilities.Wrappers
{
	public class DirectorySearcherWrapperFactory : IDirectorySearcherWrapperFactory
	{
		public IDirectorySearcherWrapper Create() => new DirectorySearcherWrapper(new DirectorySearcher());
	}
}

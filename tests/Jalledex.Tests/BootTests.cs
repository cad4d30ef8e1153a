using Xunit;

namespace Jalledex.Tests
{
	public class BootTests
	{
		[Fact]
		public void Builds()
		{
			Assert.True(true);
		}
	}
}

/*
 * HasString and GetString accept keys with or without a leading '@'; a key with no string comes
 * back without its '@'.
 */
using Xunit;

// The default strings
public class LocalizationTests
{
	[Fact]
	public void StringsComeFromTheDefaultFileWithOrWithoutThePrefix()
	{
		Assert.True(LocalizationManager.HasString("@gametype_bombs"));
		Assert.Equal(LocalizationManager.GetString("gametype_bombs"), LocalizationManager.GetString("@gametype_bombs"));
		Assert.NotEqual("gametype_bombs", LocalizationManager.GetString("gametype_bombs"));
		Assert.Equal("no_such_key", LocalizationManager.GetString("@no_such_key"));
	}
}

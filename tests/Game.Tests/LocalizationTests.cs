using Xunit;

// The default strings and the game's mode names and goals read through them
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

	[Fact]
	public void EveryAchievementHasANameAndADescription()
	{
		foreach (Achievement achievement in System.Enum.GetValues(typeof(Achievement)))
		{
			Assert.NotEqual("achievement_" + achievement.ToString().ToLowerInvariant() + "_name", achievement.GetLocalizedName());
			Assert.NotEqual("achievement_" + achievement.ToString().ToLowerInvariant() + "_desc", achievement.GetLocalizedDescription());
		}
	}

	[Fact]
	public void ModesHaveLocalizedNamesAndGoals()
	{
		Assert.Equal(LocalizationManager.GetString("@gametype_legs"), GameType.Legs.GetName());
		Assert.Equal(-1, GameType.Origin.GetGoal());
		Assert.Equal(3000, GameType.Pure.GetGoal());
		Assert.Equal(2000, GameType.Fast.GetGoal());
	}
}

// Stand-in for Google Play Games plugin for Unity (namespace GooglePlayGames): the game
// only activates it on Android, so Activate() does nothing here.

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform sInstance;

		private PlayGamesPlatform()
		{
		}

		public static PlayGamesPlatform Activate()
		{
			if (sInstance == null)
			{
				sInstance = new PlayGamesPlatform();
			}
			return sInstance;
		}
	}
}

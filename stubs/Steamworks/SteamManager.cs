// Stand-in for Steamworks.NET's SteamManager script (global namespace): Steam is not
// running here, so it is never initialized. (The real one is a MonoBehaviour; this
// stand-in only carries the static flag the game reads.)

public class SteamManager
{
	public static bool Initialized
	{
		get { return false; }
	}
}

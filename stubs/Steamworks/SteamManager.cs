// Stand-in for Steamworks.NET's SteamManager script (global namespace): the Steam client is running
// here (see SteamAPI). It makes itself on first use, on its own GameObject, and delivers Steam's
// callbacks and call results in its Update.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager instance;
	private bool initialized;

	public static bool Initialized
	{
		get
		{
			if (instance == null)
			{
				new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return instance.initialized;
		}
	}

	private void Awake()
	{
		instance = this;
		initialized = SteamAPI.Init();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			SteamAPI.Shutdown();
		}
	}

	private void Update()
	{
		SteamAPI.RunCallbacks();
	}
}

// Stand-in for XInputDotNetPure (XInput gamepads): no real controllers here. A pad reads as
// connected only if the host marked it so, and the motor values the game sets are kept per pad.

namespace XInputDotNetPure
{
	public enum PlayerIndex
	{
		One = 0,
		Two = 1,
		Three = 2,
		Four = 3,
	}

	public struct GamePadState
	{
		private readonly bool isConnected;

		internal GamePadState(bool isConnected)
		{
			this.isConnected = isConnected;
		}

		public bool IsConnected
		{
			get { return isConnected; }
		}
	}

	public static class GamePad
	{
		private const int PadCount = 4;

		private static readonly object sLock = new object();
		private static readonly bool[] sConnected = new bool[PadCount];
		private static readonly float[] sLeftMotor = new float[PadCount];
		private static readonly float[] sRightMotor = new float[PadCount];

		// XInputDotNetPure API

		// An index outside One..Four reads as a disconnected pad, as XInput reports it.
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			int i = (int)playerIndex;
			if (i < 0 || i >= PadCount)
			{
				return new GamePadState(false);
			}
			lock (sLock)
			{
				return new GamePadState(sConnected[i]);
			}
		}

		// Keeps the two motor values for the pad (whether or not it is connected).
		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			int i = (int)playerIndex;
			if (i < 0 || i >= PadCount)
			{
				return;
			}
			lock (sLock)
			{
				sLeftMotor[i] = leftMotor;
				sRightMotor[i] = rightMotor;
			}
		}

		// Host API (not part of XInputDotNetPure): lets the host plug pads in and out and
		// read back the vibration the game asked for.

		public static void SetConnected(PlayerIndex playerIndex, bool connected)
		{
			int i = CheckIndex(playerIndex);
			lock (sLock)
			{
				sConnected[i] = connected;
			}
		}

		public static void GetVibration(PlayerIndex playerIndex, out float leftMotor, out float rightMotor)
		{
			int i = CheckIndex(playerIndex);
			lock (sLock)
			{
				leftMotor = sLeftMotor[i];
				rightMotor = sRightMotor[i];
			}
		}

		private static int CheckIndex(PlayerIndex playerIndex)
		{
			int i = (int)playerIndex;
			if (i < 0 || i >= PadCount)
			{
				throw new System.ArgumentOutOfRangeException("playerIndex");
			}
			return i;
		}
	}
}

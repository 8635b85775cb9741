// Stand-in for UnityEngine's audio, rendering and animation components. Nothing is heard or drawn:
// AudioSource keeps a playback clock (advanced by unscaled time, a clip that doesn't loop stops at its
// end); renderers and materials keep the state the game reads back, meshes are empty; Animator keeps
// the state it was told to play.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = (float)lengthSamples / frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		[NonSerialized] float timeValue;
		[NonSerialized] bool playing;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			set { m_Loop = value; }
		}

		public bool playOnAwake
		{
			set { m_PlayOnAwake = value; }
		}

		public float time
		{
			get { return timeValue; }
			set { timeValue = Math.Max(0, value); }
		}

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = m_Clip != null && enabledNotified;
		}

		public void Stop()
		{
			playing = false;
			timeValue = 0;
		}

		public void Pause()
		{
			playing = false;
		}

		internal void Advance(float seconds)
		{
			if (!playing)
			{
				return;
			}
			if (m_Clip == null || !enabledNotified)
			{
				Stop();
				return;
			}
			timeValue += seconds;
			if (timeValue >= m_Clip.length)
			{
				if (m_Loop && m_Clip.length > 0)
				{
					timeValue %= m_Clip.length;
				}
				else
				{
					Stop();
				}
			}
		}

		internal override void OnEngineEnable()
		{
			if (m_PlayOnAwake)
			{
				Play();
			}
		}

		internal override void OnEngineDisable()
		{
			playing = false;
		}
	}

	public class Mesh : Object
	{
	}

	public class Material : Object
	{
		[SerializeField] Color m_Color = Color.white;

		// Unity 4's constructor from shader source
		public Material(string contents)
		{
			name = contents;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Color = source.m_Color;
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_SharedMaterial;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{

		public Mesh sharedMesh
		{
			set { }
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		[NonSerialized] AnimatorStateInfo state;

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		// A normalizedTime of -Infinity keeps the state's time when it is already playing, else starts it
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				normalizedTime = state.name == stateName ? state.normalizedTime : 0;
			}
			state.name = stateName;
			state.normalizedTime = normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return state;
		}
	}
}

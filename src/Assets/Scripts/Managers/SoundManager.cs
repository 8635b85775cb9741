/*
 * Plays short clips on a fixed pool of audio sources copied from one prefab, which limits how many
 * sounds overlap. PlaySound only queues a request. LateUpdate first reports finished or
 * sound-disabled sources to their callbacks, then drains the whole queue onto idle sources. A
 * prioritized clip may take over the source that has played longest, and any other request that
 * finds no idle source fails with false. Volume changes reach every source once per frame through
 * a dirty flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Size of the source pool built in Start; requests beyond it fail unless prioritized.
	/// </summary>
	public int maxSimultaneousSounds;
	public AudioSource audioSource;
	
	/// <summary>
	/// Pool of sources, each with the callback of the clip it is playing.
	/// </summary>
	private List<AudioSourceData> sources = new List<AudioSourceData>();
	private List<AudioClipData> queue = new List<AudioClipData>();
	
	/// <summary>
	/// True at start, so the first LateUpdate applies the initial volume to every source.
	/// </summary>
	private bool soundVolumeDirty = true;
	private bool soundEnabled = true;
	private float soundVolume = 1.0f;
	
	private class AudioSourceData {
		public AudioSource source;
		/// <summary>
		/// Cleared once called, so each callback fires only once.
		/// </summary>
		public Action<bool> onPlaybackComplete;
		
		public AudioSourceData(AudioSource source, SoundManager parent) {
			this.source = source;
			this.source.transform.parent = parent.transform;
		}
	}
	private class AudioClipData {
		public AudioClip clip;
		public bool prioritize;
		public Action<bool> onPlaybackComplete;
		
		public AudioClipData(AudioClip clip, bool prioritize, Action<bool> onPlaybackComplete) {
			this.clip = clip;
			this.prioritize = prioritize;
			this.onPlaybackComplete = onPlaybackComplete;
		}
	}
	
	// Public
	
	public bool SoundEnabled {
		get {
			return soundEnabled;
		}
		set {
			soundEnabled = value;
		}
	}
	public float SoundVolume {
		get {
			return soundVolume;
		}
		set {
			// Only a changed value marks the volume dirty, and an earlier unapplied change stays
			// marked. For example, 1.0 to 0.5 and back to 1.0 before LateUpdate still reapplies
			// the volume.
			soundVolumeDirty = soundVolumeDirty || soundVolume != value;
			soundVolume = value;
		}
	}
	
	public void PlaySound(AudioClip sound) {
		PlaySound(sound, false, null);
	}
	public void PlaySound(AudioClip sound, bool prioritize) {
		PlaySound(sound, prioritize, null);
	}
	public void PlaySound(AudioClip sound, Action<bool> onPlaybackComplete) {
		PlaySound(sound, false, onPlaybackComplete);
	}
	/// <summary>
	/// Nothing plays until the next LateUpdate; a null clip is later skipped without calling its
	/// callback.
	/// </summary>
	public void PlaySound(AudioClip sound, bool prioritize, Action<bool> onPlaybackComplete) {
		queue.Add(new AudioClipData(sound, prioritize, onPlaybackComplete));
	}
	
	// Unity
	
	// Pre-create the max number of simultaneous sound sources
	void Start() {
		// Each copy is parented to this manager by the AudioSourceData constructor.
		for (int i = 0; i < maxSimultaneousSounds; ++i) {
			sources.Add(new AudioSourceData(Instantiate(audioSource, new Vector3(0.0f, 0.0f, 0.0f), transform.rotation) as AudioSource, this));
		}
	}
	
	void LateUpdate() {
		// Handle audio source state updates
		for (int i = 0; i < sources.Count; ++i) {
			AudioSourceData sourceData = sources[i];
			
			// Handle callbacks
			if (!sourceData.source.isPlaying) {
				// A source that stopped on its own reports true.
				if (sourceData.onPlaybackComplete != null) {
					sourceData.onPlaybackComplete(true);
					sourceData.onPlaybackComplete = null;
				}
			}
			
			// Sound disabled, stop all sounds
			if (sourceData.source.isPlaying && !soundEnabled) {
				// Disabling sound stops every playing source and reports false to its callback.
				sourceData.source.Stop();
				if (sourceData.onPlaybackComplete != null) {
					sourceData.onPlaybackComplete(false);
					sourceData.onPlaybackComplete = null;
				}
			}
		}
		
		// Handle pending play requests
		AudioClip pendingClip = null;
		bool pendingClipPrioritize = false;
		Action<bool> pendingOnPlaybackComplete = null;
		while (queue.Count > 0) {
			pendingClip = queue[0].clip;
			pendingClipPrioritize = queue[0].prioritize;
			pendingOnPlaybackComplete = queue[0].onPlaybackComplete;
			queue.RemoveAt(0);
			
			// Actually play the clip
			if (pendingClip != null) {
				bool success = false;
				// With sound disabled, every queued request fails.
				if (soundEnabled) {
					// First play on the next available sound source
					int oldestIndex = -1;
					float oldestTime = 0.0f;
					for (int i = 0; i < sources.Count; ++i) {
						AudioSourceData sourceData = sources[i];
						AudioSource source = sourceData.source;
						if (!source.isPlaying) {
							sourceData.onPlaybackComplete = pendingOnPlaybackComplete;
							
							source.clip = pendingClip;
							source.time = 0.0f;
							source.loop = false;
							source.volume = soundVolume;
							source.Play();
							
							success = true;
							break;
						}
						// Among playing sources, the one with the largest playback time becomes
						// the candidate to take over.
						float currentTime = source.time;
						if (oldestIndex < 0 || currentTime > oldestTime) {
							oldestIndex = i;
							oldestTime = currentTime;
						}
					}
					
					// If one wasn't available and this is a prioritized clip, use the clip from the sound source that has been playing the longest
					if (!success && pendingClipPrioritize) {
						// For example, with sources 0.4s and 1.2s into their clips, the 1.2s
						// source is taken.
						AudioSourceData sourceData;
						if (oldestIndex > -1) {
							sourceData = sources[oldestIndex];
						} else {
							sourceData = sources[0];
						}
						AudioSource source = sourceData.source;
						
						if (source.isPlaying) {
							source.Stop();
						}
						// The interrupted clip's callback is told false before the new callback
						// takes its place.
						if (sourceData.onPlaybackComplete != null) {
							sourceData.onPlaybackComplete(false);
						}
						sourceData.onPlaybackComplete = pendingOnPlaybackComplete;
						
						source.clip = pendingClip;
						source.time = 0.0f;
						source.loop = false;
						source.volume = soundVolume;
						source.Play();
						
						success = true;
					}
				}
				
				// Unable to play on a sound source, so fail out
				if (!success && pendingOnPlaybackComplete != null) {
					pendingOnPlaybackComplete(false);
				}
			}
		}
		
		// Update volumes if the setting has changed
		if (soundVolumeDirty) {
			// Applies the new volume to every source, including those in the middle of a clip.
			soundVolumeDirty = false;
			for (int i = 0; i < sources.Count; ++i) {
				sources[i].source.volume = soundVolume;
			}
		}
	}
}

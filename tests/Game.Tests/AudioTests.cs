/*
 * Builds SoundManager and MusicManager on inactive game objects, hands them a source prefab and
 * silent clips, then advances EngineHost frame by frame and checks which AudioSource objects play.
 * Playing sorts clip names, so assertions don't depend on object order. Dispose quits the engine
 * after each test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The pooled sound sources and the music's fades, on the engine's playback clock
public class AudioTests : IDisposable
{
	public void Dispose()
	{
		EngineHost.Quit();
	}

	static AudioSource SourcePrefab()
	{
		GameObject assets = new GameObject("assets");
		assets.SetActive(false);
		// The prefab sits under an inactive parent and has playOnAwake off, so the prefab never
		// plays itself.
		GameObject prefab = new GameObject("source");
		prefab.transform.parent = assets.transform;
		AudioSource source = prefab.AddComponent<AudioSource>();
		source.playOnAwake = false;
		return source;
	}

	static AudioClip Clip(string name, float seconds)
	{
		// 1000 samples per second, one channel: 0.2 s gives 200 samples, so a clip lasts the given
		// seconds. The cast truncates.
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}

	static List<string> Playing()
	{
		List<string> clips = new List<string>();
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
		{
			if (source.isPlaying)
			{
				clips.Add(source.clip.name);
			}
		}
		clips.Sort();
		return clips;
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.RunFrame();
		}
	}

	[Fact]
	public void SoundsShareALimitedPoolOfSources()
	{
		GameObject managerObject = new GameObject("sounds");
		managerObject.SetActive(false);
		SoundManager sounds = managerObject.AddComponent<SoundManager>();
		// A pool of two sources, so the third sound below finds none free.
		sounds.maxSimultaneousSounds = 2;
		sounds.audioSource = SourcePrefab();
		managerObject.SetActive(true);
		Run(1);

		List<string> results = new List<string>();
		sounds.PlaySound(Clip("long", 5), ok => results.Add("long " + ok));
		Run(30);
		sounds.PlaySound(Clip("short", 0.2f), ok => results.Add("short " + ok));
		Run(1);
		Assert.Equal(new[] { "long", "short" }, Playing());

		// No free source: a plain sound fails, a prioritized one takes the oldest
		sounds.PlaySound(Clip("dropped", 1), ok => results.Add("dropped " + ok));
		// Prioritized, it takes the oldest source, the one playing "long". That sound's callback
		// reports False after the dropped sound's immediate False.
		sounds.PlaySound(Clip("urgent", 1), true);
		Run(1);
		Assert.Equal(new[] { "short", "urgent" }, Playing());
		Assert.Equal(new[] { "dropped False", "long False" }, results.ToArray());

		// After 15 more frames the 0.2 s clip has ended and reports True, while the 1 s urgent
		// clip still plays.
		Run(15);
		Assert.Equal(new[] { "urgent" }, Playing());
		Assert.Equal("short True", results[2]);

		// Sound off stops what plays
		sounds.PlaySound(Clip("muted", 5), ok => results.Add("muted " + ok));
		Run(1);
		// Turning sound off stops the playing clip, and its callback reports False.
		sounds.SoundEnabled = false;
		Run(1);
		Assert.Empty(Playing());
		Assert.Equal("muted False", results[3]);
	}

	[Fact]
	public void MusicFadesInAndCrossfadesBetweenTracks()
	{
		GameObject managerObject = new GameObject("music");
		managerObject.SetActive(false);
		MusicManager music = managerObject.AddComponent<MusicManager>();
		music.musicAudioSource = SourcePrefab();
		music.music = new AudioClip[] { Clip("first", 100), Clip("second", 100) };
		music.menuMusic = new AudioClip[] { Clip("menu", 100) };
		managerObject.SetActive(true);
		Run(1);

		music.PlayTrack(0);
		Run(6);
		AudioSource first = Array.Find(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
		Assert.Equal("first", first.clip.name);
		// Six frames in, the track is still fading in; 30 frames later it is at full volume.
		Assert.InRange(first.volume, 0.05f, 0.5f);
		Run(30);
		Assert.Equal(1, first.volume);

		music.PlayMenuTrack(0);
		Run(6);
		Assert.Equal(new[] { "first", "menu" }, Playing());
		// During the crossfade both tracks play and the first one is partly faded out; once the
		// fade ends, only the menu track remains.
		Assert.InRange(first.volume, 0.5f, 0.95f);
		Run(30);
		Assert.Equal(new[] { "menu" }, Playing());

		music.MusicVolume = 0.4f;
		Run(1);
		AudioSource menu = Array.Find(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);
		// The new music volume reaches the playing source within one frame.
		Assert.Equal(0.4f, menu.volume);

		// Resume only plays on what Pause stopped
		music.Resume();
		Run(1);
		Assert.Equal(new[] { "menu" }, Playing());
		music.Pause();
		Run(1);
		Assert.Empty(Playing());
		music.Resume();
		Run(1);
		Assert.Equal(new[] { "menu" }, Playing());
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips from Resources on a persistent object, one AudioSource per clip name: different
/// sounds overlap, a sound played again restarts.
/// </summary>
public static class Sound
{
    static GameObject player;
    static readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

    public static void Play(string name, float volume = 1f, float pitch = 1f, bool loop = false)
    {
        if (!player)
        {
            player = new GameObject("Sound");
            Object.DontDestroyOnLoad(player);
            sources.Clear();
        }
        AudioSource source;
        if (!sources.TryGetValue(name, out source))
        {
            source = sources[name] = player.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(name);
        }
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        source.Play();
    }
}

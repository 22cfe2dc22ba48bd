/*
 * Tracks each AudioSource played through it, split into sound and music, so muting can reach all
 * of them. The static play methods register a source on first use, giving it the current on or off
 * flag as its mute state, and then play it. The toggles flip a flag and save it through
 * UserManager, while MuteSound and MuteMusic apply a mute value to every registered source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoundManager : Manager<SoundManager> {

    //Sound
    public Dictionary<int, AudioSource> dynamicSoundSource;
    /// <summary>
    /// Both registries are keyed by GetInstanceID, so a source is stored once however often it
    /// plays.
    /// </summary>
    public Dictionary<int, AudioSource> dynamicMusicSource;
    public bool soundOn = true;
    public bool musicOn = true;

    protected override void ManagerAwake()
    {
        dynamicSoundSource = new Dictionary<int, AudioSource>();
        dynamicMusicSource = new Dictionary<int, AudioSource>();
    }

    public static void PlaySound(AudioSource _audio)
    {
        // With no manager instance the call returns before Play, so the sound is not heard at all.
        if (SoundManager.Instance == null)
            return;

        SoundManager.Instance.AddSoundSource(_audio);
        _audio.Play();
    }

    public static void PlayOneShot(AudioSource _audio, AudioClip clip)
    {
        if (SoundManager.Instance == null)
            return;

        SoundManager.Instance.AddSoundSource(_audio);
        _audio.PlayOneShot(clip);
    }

    public static void PlayMusic(AudioSource _audio)
    {
        if (SoundManager.Instance == null)
            return;

        SoundManager.Instance.AddMusicSource(_audio);
        _audio.Play();
    }

    public static void MuteSound(bool mute)
    {
        if (SoundManager.Instance == null)
            return;

        foreach (AudioSource source in SoundManager.Instance.dynamicSoundSource.Values)
        {
            // Destroyed sources stay in the dictionary; Unity's null comparison skips them.
            if (source != null)
                source.mute = mute;
        }
    }
    public static void MuteMusic(bool mute)
    {
        if (SoundManager.Instance == null)
            return;

        foreach (AudioSource source in SoundManager.Instance.dynamicMusicSource.Values)
        {
            if (source != null)
                source.mute = mute;
        }
    }

    public static bool toggleSound()
    {
        if (SoundManager.Instance == null)
            return false;

        // Only the flag changes and is saved; registered sources keep their mute state until
        // MuteSound is called.
        SoundManager.Instance.soundOn = !SoundManager.Instance.soundOn;
        UserManager.GetInstance().SetSound(SoundManager.Instance.soundOn);

        return SoundManager.Instance.soundOn;
    }

    public static bool toggleMusic()
    {
        if (SoundManager.Instance == null)
            return false;

        SoundManager.Instance.musicOn = !SoundManager.Instance.musicOn;
        UserManager.GetInstance().SetMusic(SoundManager.Instance.musicOn);

        return SoundManager.Instance.musicOn;
    }

    public void AddSoundSource(AudioSource _source)
    {
        // A source already registered keeps its mute state, since the flag is applied only on
        // first registration.
        if (dynamicSoundSource.ContainsKey(_source.GetInstanceID()))
            return;

        _source.mute = !soundOn;
        dynamicSoundSource.Add(_source.GetInstanceID(), _source);
    }

    public void AddMusicSource(AudioSource _source)
    {
        if (dynamicMusicSource.ContainsKey(_source.GetInstanceID()))
            return;

        _source.mute = !musicOn;
        dynamicMusicSource.Add(_source.GetInstanceID(), _source);
    }

    /// <summary>
    /// Sets the flags only; they affect sources registered afterwards, not the mute state of
    /// existing ones.
    /// </summary>
    public void Initialize(bool sound, bool music)
    {
        soundOn = sound;
        musicOn = music;
    }
}

using System.Collections.Generic;
using UnityEngine;

public class SCSound
{
    static SCSound _single;
    public static SCSound Single
    {
        get
        {
            if (_single == null)
            {
                _single = new SCSound();
            }
            return _single;
        }
    }

    Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();
    AudioSource mAudioSource = new GameObject("SCSound").AddComponent<AudioSource>();

    public AudioClip getSoundClip(string file)
    {
        if (!mClips.ContainsKey(file))
        {
            mClips.Add(file, Resources.Load<AudioClip>("Sound/" + file));
        }
        return mClips[file];
    }

    public void Play(string file)
    {
        mAudioSource.PlayOneShot(getSoundClip(file));
    }
}

// Stand-in for the InAudio asset (InAudio, InAudioNode, InMusicGroup) (not its code): nothing is played; what
// would be heard is reported through Host.Report: "sound: NAME" for a sound effect whose folder volume is not 0,
// "music: NAME" when a music group starts being heard and "music: stop NAME" when it stops being heard.
using System.Collections.Generic;
using UnityEngine;

// A node of the audio tree: a folder (with children) or a sound effect.
public class InAudioNode
{
    public string name;
    public InAudioNode _parent;
    public float volume = 1f;
    private readonly List<InAudioNode> children = new List<InAudioNode>();

    public InAudioNode(string name, InAudioNode parent = null)
    {
        this.name = name;
        _parent = parent;
        if (parent != null)
            parent.children.Add(this);
    }

    public List<InAudioNode> _getChildren
    {
        get { return children; }
    }

    internal bool Audible()
    {
        for (InAudioNode n = this; n != null; n = n._parent)
            if (n.volume <= 0f)
                return false;
        return true;
    }
}

public class InMusicGroup
{
    public string name;
    internal bool playing;
    internal bool muted;

    public InMusicGroup(string name)
    {
        this.name = name;
    }

    internal bool Heard
    {
        get { return playing && !muted; }
    }
}

public class InAudio
{
    public static void Play(GameObject gameObject, InAudioNode audioNode)
    {
        if (audioNode != null && audioNode.Audible())
            Host.Report("sound: " + audioNode.name);
    }

    public static void SetVolumeForAudioFolder(InAudioNode folderNode, float volume)
    {
        folderNode.volume = volume;
    }

    public static class Music
    {
        public static void PlayWithFadeIn(InMusicGroup musicGroup, float duration)
        {
            Set(musicGroup, true, musicGroup.muted);
        }

        public static void FadeAndStop(InMusicGroup musicGroup, float duration)
        {
            Set(musicGroup, false, musicGroup.muted);
        }

        public static void Mute(InMusicGroup musicGroup, bool mute)
        {
            Set(musicGroup, musicGroup.playing, mute);
        }

        public static bool IsPlaying(InMusicGroup musicGroup)
        {
            return musicGroup.playing;
        }

        private static void Set(InMusicGroup group, bool playing, bool muted)
        {
            bool wasHeard = group.Heard;
            group.playing = playing;
            group.muted = muted;
            if (group.Heard && !wasHeard)
                Host.Report("music: " + group.name);
            else if (wasHeard && !group.Heard)
                Host.Report("music: stop " + group.name);
        }
    }
}

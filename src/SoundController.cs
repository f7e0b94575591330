/*
 * Uses one "sound" PlayerPrefs flag, on by default, to drive both music muting and the
 * sound-effect folder volume together. Music switches among the town, dungeon and game-over groups
 * by fading out the unwanted ones and fading in the wanted one. Sound effects are picked by SFX
 * value as a child index of one audio node.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundController : MonoBehaviour
{
    [SerializeField] private InAudioNode soundNode;
    [SerializeField] private InMusicGroup music;
    [SerializeField] private InMusicGroup gameoverMusic;
    [SerializeField] private InMusicGroup townMusic;

    private void Start()
    {
        // A missing key counts as on.
        bool on = PlayerPrefs.GetInt("sound", 1) == 1;
        
        MusicToggle(on);
        SoundToggle(on);

        PlayMusic();

        GameController.instance.hud.SoundToggle.color = on ? Color.yellow : Color.gray;
    }

    public void ToggleSound()
    {
        bool on = PlayerPrefs.GetInt("sound", 1) == 1;
        // The flipped value is saved and then applied to both music and effects, so the two cannot
        // differ.
        on = !on;

        MyAnalytics.LogClick("Turning sound " + (on == false ? "OFF" : "ON"));
        PlayerPrefs.SetInt("sound", (on ? 1 : 0 ));
            
        MusicToggle(on);
        SoundToggle(on);

        GameController.instance.hud.SoundToggle.color = on ? Color.yellow : Color.gray;
    }

    public void PlaySfx(SFX sfx)
    {
        // The SFX value is the child index; for example SFX.hit (2) plays the third child.
        InAudio.Play(Camera.main.gameObject, soundNode._getChildren[(int)sfx]);
    }

    public void PlayClick()
    {
        PlaySfx(SFX.click);
    }

    void MusicToggle(bool on)
    {
        InAudio.Music.Mute(music, !on);
        InAudio.Music.Mute(townMusic, !on);
        InAudio.Music.Mute(gameoverMusic, !on);
    }

    void SoundToggle(bool on)
    {
        // Volume 0 silences the folder without stopping its sounds.
        InAudio.SetVolumeForAudioFolder(soundNode, on? 1 : 0);
    }

    public void PlayGameover()
    {
        InAudio.Music.FadeAndStop(townMusic, 1f);
        InAudio.Music.FadeAndStop(music, 1f);
        InAudio.Music.PlayWithFadeIn(gameoverMusic, 0.5f);
    }

    public void ResumeMusic()
    {
        InAudio.Music.FadeAndStop(music, 1f);
        InAudio.Music.FadeAndStop(gameoverMusic, 1f);
        InAudio.Music.PlayWithFadeIn(townMusic, 0.5f);
    }

    public void PlayMusic()
    {
        if (GameController.instance.turnController.IsTown())
        {
            InAudio.Music.FadeAndStop(gameoverMusic, 1f);
            InAudio.Music.FadeAndStop(music, 1f);
            // The IsPlaying check keeps the town track from restarting when PlayMusic is called
            // again in town.
            if(!InAudio.Music.IsPlaying(townMusic))
                InAudio.Music.PlayWithFadeIn(townMusic, 0.5f);
        }
        else
        {
            InAudio.Music.FadeAndStop(gameoverMusic, 1f);
            InAudio.Music.FadeAndStop(townMusic, 1f);
            if (!InAudio.Music.IsPlaying(music))
                InAudio.Music.PlayWithFadeIn(music, 0.5f);
        }
    }
}

/// <summary>
/// SoundController plays the sound node's child at this index, so the nodes follow this order.
/// </summary>
public enum SFX {
    click,
    move,
    hit,
    whoosh,
    die,
    alert,
    lootItem,
    itemOverlayToggle,
    dialogText,
    levelUp,
    hungry,
    haste,
    sleep,
    rust,
    lightMagic,
    tamed,
    teleport,
    potion,
    fireball,
    rolling,
    rollDone,
    win
}

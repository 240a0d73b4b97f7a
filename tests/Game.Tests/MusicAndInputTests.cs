/*
 * Checks the music skip and volume shortcuts, reading the songTitle label to tell which song
 * plays, and which input axes the menu input module listens to after keyboard or pad use.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MusicAndInputTests : GameTest
{
    static string Song()
    {
        return Find<Text>("songTitle").text;
    }

    [Fact]
    public void SkipPlaysAnotherSongAndSkipWithVolumeKeysChangesTheVolume()
    {
        Start();
        // Each of six skips in a row must change the title.
        for (int i = 0; i < 6; i++)
        {
            string before = Song();
            Run("key M");
            Assert.NotEqual(before, Song());
        }

        string playing = Song();
        // While M is held, PageDown changes the volume instead of skipping. Three presses bring it
        // to 0.7, which then shows on both sliders and in the Volume pref.
        Run("hold M\nwait 0.5\nkey PageDown\nkey PageDown\nkey PageDown\nrelease M\nwait 0.1");
        Assert.Equal(playing, Song());
        Assert.Equal(0.7f, WGame.game.sound.music.volume, 3);
        Assert.Contains("musicVolume slider: 0.70", Run("screen"));
        Assert.Contains("volume slider: 0.70", Run("click options\nscreen"));
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("Volume"), 3);
    }

    [Fact]
    public void VolumeZeroSilencesTheMusicUntilItIsRaised()
    {
        Start();
        // From 0.1, one PageDown reaches zero and M stops skipping; one PageUp restores 0.1 and
        // skipping works again.
        Run("click options\nset volume 0.1\nhold M\nwait 0.3\nkey PageDown\nrelease M\nwait 0.5");
        Assert.Equal(0f, WGame.game.sound.music.source.volume);
        string song = Song();
        Run("key M");
        Assert.Equal(song, Song());
        Run("hold M\nwait 0.3\nkey PageUp\nrelease M\nwait 0.1\nkey M");
        Assert.NotEqual(song, Song());
        Assert.Equal(0.1f, WGame.game.sound.music.source.volume, 3);
    }

    [Fact]
    public void MenuInputFollowsTheLastUsedDevice()
    {
        const string keyboard = "input module: Horizontal, Submit\n", pad = "input module: Pad Horizontal, Pad Submit\n";
        Start();
        string screen = Run("axis Pad Horizontal 1\nwait 0.1\naxis Pad Horizontal 0\nscreen");
        Assert.Contains(pad, screen);
        Assert.DoesNotContain(keyboard, screen);
        // A keyboard axis of only 0.3 does not switch away from the pad, while full deflection
        // does.
        Assert.DoesNotContain(keyboard, Run("axis Horizontal 0.3\nwait 0.1\nscreen"));
        screen = Run("axis Horizontal -1\nwait 0.1\naxis Horizontal 0\nscreen");
        Assert.Contains(keyboard, screen);
        Assert.DoesNotContain(pad, screen);
        screen = Run("button Pad Submit\nscreen");
        Assert.Contains(pad, screen);
        Assert.DoesNotContain(keyboard, screen);
        Assert.DoesNotContain(pad, Run("button Submit\nscreen"));
    }
}

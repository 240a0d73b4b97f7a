using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MusicAndInputTests : GameTest
{
    static string Song()
    {
        return Find<UnityEngine.UI.Text>("songTitle").text;
    }

    [Fact]
    public void SkipPlaysAnotherSongAndSkipWithVolumeKeysChangesTheVolume()
    {
        Start();
        for (int i = 0; i < 6; i++)
        {
            string before = Song();
            Run("key M");
            Assert.NotEqual(before, Song());
        }

        string playing = Song();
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
        Start();
        StandaloneInputModule[] modules = Find<WInputModuleManager>("EventSystem").modules;
        Run("axis Pad Horizontal 1\nwait 0.1\naxis Pad Horizontal 0");
        Assert.False(modules[0].enabled);
        Assert.True(modules[1].enabled);
        Run("axis Horizontal 0.3\nwait 0.1");
        Assert.True(modules[1].enabled);
        Run("axis Horizontal -1\nwait 0.1");
        Assert.True(modules[0].enabled);
        Assert.False(modules[1].enabled);
    }
}

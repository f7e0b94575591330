using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Job1_SceneLoadsTownWithMenuThenPlayBegins()
    {
        Game.Load(play: false);
        Assert.True(Game.Open("Menu"));
        Assert.Equal(new Vector3(15, 10, 0), Game.Hero.transform.position);
        Assert.Equal(Game.Hero.Stats.MaxHP, (int)Game.GC.hud.HpBar.valueMax);
        Assert.False(Game.GC.IsPlaying());
        Game.Tap("Play");
        Assert.False(Game.Open("Menu"));
        Assert.True(Game.GC.IsPlaying());
    }
}

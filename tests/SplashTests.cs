/*
 * Loading Splash resets the rate status to 0 and switches to Game between 3.4 and 3.6 seconds of
 * frame time, after which GameManager.instance exists.
 */
using UnityEngine;
using Xunit;

public class SplashTests
{
    [Fact]
    public void SplashClearsTheRateStatusAndLoadsTheGameAfterThreeAndAHalfSeconds()
    {
        Harness.Load("Splash");
        Assert.Equal(0, SaveLoadManager.getRateStatus());
        PlayerLoop.Run(3.4f);
        Assert.Equal("Splash", Scenes.current);
        PlayerLoop.Run(0.2f);
        Assert.Equal("Game", Scenes.current);
        Assert.NotNull(GameManager.instance);
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootSmokeTests : GameTest
{
    [Fact]
    public void boot_reaches_title()
    {
        boot();
        Assert.Equal("Intro_0", SceneManager.GetActiveScene().name);
    }
}

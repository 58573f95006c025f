using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void CharacterModel()
    {
        Scenes.Ground();
        PlayerController player = Scenes.Player(Vector3.zero);
        player.enabled = false;
        Host.Step();
        Assert.Equal("sleep", player.GetComponent<PlayerAnimation>().GetCurrentAnimation());
    }
}

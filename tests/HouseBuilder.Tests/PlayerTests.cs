using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    [Fact]
    public void WalkingForwardOnTheFloorMovesFiveMetresASecondAndStaysGrounded()
    {
        Rig.Build();
        EngineHost.HoldKey(KeyCode.W);
        EngineHost.RunSeconds(1f);

        Assert.Equal(5f, Rig.Player.transform.position.z, 1);
        Assert.True(Rig.Controller.isGrounded);
        Assert.Equal(1f, Rig.Player.transform.position.y, 1);
    }
}

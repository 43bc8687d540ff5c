/*
 * Drives the player rig with simulated keys, mouse and axes, and measures the effects over time.
 * It covers walking, sprinting, crouching and jumping, footstep counts per surface, mouse look and
 * its pitch limit, and being sent back to the start after going out of bounds. Walked measures
 * distance along z over a period, and Steps counts new starts of the footsteps audio.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Returns the change in z over the period; for example, 0.5 in 0.1 s means a speed of 5.
    /// </summary>
    private static float Walked(float seconds)
    {
        float z = Rig.Player.transform.position.z;
        EngineHost.RunSeconds(seconds);
        return Rig.Player.transform.position.z - z;
    }

    [Fact]
    public void PlayerWalksSprintsCrouchesAndJumpsOnTheFloor()
    {
        Rig.Build();
        EngineHost.HoldKey(KeyCode.W);
        // One frame runs first so the held key is applied before measuring.
        EngineHost.RunFrames(1);
        Assert.Equal(0.5f, Walked(0.1f), 2);
        Assert.True(Rig.Controller.isGrounded);
        EngineHost.HoldKey(KeyCode.LeftShift);
        EngineHost.RunFrames(1);
        // Sprinting doubles the speed to 10, and crouching at 403 gives 2.5 with the controller
        // height at 1.
        Assert.Equal(1f, Walked(0.1f), 2);

        EngineHost.PressKey(KeyCode.LeftControl);
        EngineHost.RunFrames(1);
        Assert.Equal((true, 1f), (Rig.Movement.isCrouching, Rig.Controller.height));
        Assert.Equal(0.25f, Walked(0.1f), 2);
        EngineHost.PressKey(KeyCode.LeftControl);
        // A second press of LeftControl stands the player back up.
        EngineHost.RunFrames(2);
        Assert.Equal(1f, Walked(0.1f), 2);

        EngineHost.ReleaseKey(KeyCode.W);
        EngineHost.PressKey(KeyCode.Space);
        float top = 0;
        // The 80 frames cover the jump and the landing, and a second press at frame 20 comes while
        // the player is still in the air. The peak must stay between 2.8 and 3.05, and the player
        // must be back at y 1.
        for (int i = 0; i < 80; i++)
        {
            if (i == 20) EngineHost.PressKey(KeyCode.Space);
            EngineHost.RunFrames(1);
            top = Mathf.Max(top, Rig.Player.transform.position.y);
        }
        Assert.InRange(top, 2.8f, 3.05f);
        Assert.Equal(1f, Rig.Player.transform.position.y, 2);
    }

    private static int Steps(float seconds)
    {
        var source = Rig.Footsteps.GetComponent<AudioSource>();
        int steps = 0;
        // Each frame is counted as 0.02 s, and a step is counted only when the source turns from
        // silent to playing.
        for (bool was = source.isPlaying; seconds > 0; seconds -= 0.02f, was = source.isPlaying)
        {
            EngineHost.RunFrames(1);
            if (source.isPlaying && !was) steps++;
        }
        return steps;
    }

    [Fact]
    public void FootstepsOfTheSurfaceEveryHalfSecondFasterSprinting()
    {
        Rig.Build();
        Rig.Floor.gameObject.AddComponent<FootstepsArea>().surfaceType = SurfaceType.Tiles;
        EngineHost.HoldKey(KeyCode.W);
        // At about a step every half second, 1.9 s gives 4 steps; sprinting gives 6.
        Assert.Equal(4, Steps(1.9f));
        Assert.Equal("TilesStep", EngineHost.Get<AudioClip[]>(Rig.Footsteps, "currentStepsSet")[0].name);
        EngineHost.HoldKey(KeyCode.LeftShift);
        Assert.Equal(6, Steps(1.9f));

        Rig.Movement.canPlayFootstepsSound = false;
        Assert.Equal(0, Steps(1f));
        Rig.Movement.canPlayFootstepsSound = true;
        EngineHost.ReleaseKey(KeyCode.W);
        Assert.Equal(0, Steps(1f));

        Object.Destroy(Rig.Footsteps);
        EngineHost.HoldKey(KeyCode.W);
        // The run happens on a background thread with a 5 s limit, so a hang after the footsteps
        // object is destroyed fails the test instead of blocking it.
        var walk = new System.Threading.Thread(() => EngineHost.RunSeconds(1)) { IsBackground = true };
        walk.Start();
        Assert.True(walk.Join(5000), "frozen without a footsteps manager");
    }

    [Fact]
    public void MouseTurnsTheBodyAndTiltsThePivotWithinTheLimit()
    {
        Rig.Build();
        Rig.Look.mouseSensitivity = 3;
        EngineHost.MoveMouse(30, 20);
        EngineHost.RunFrames(1);
        // With sensitivity 3, a mouse move of 30 turns the body 90 degrees and 20 tilts the pivot
        // to 300, that is -60.
        Assert.Equal(90f, Rig.Player.transform.eulerAngles.y, 1);
        Assert.Equal(300f, Rig.Look.cameraPivot.transform.localEulerAngles.x, 1);

        EngineHost.MoveMouse(0, -100);
        EngineHost.HoldKey(KeyCode.W);
        EngineHost.RunSeconds(1f);
        // -100 times 3 would pass the limit, so the pitch stops at 90. Walking 1 s at 5 while
        // facing +x reaches x 5.
        Assert.Equal(90f, Rig.Look.cameraPivot.transform.localEulerAngles.x, 1);
        Assert.Equal(5f, Rig.Player.transform.position.x, 1);
    }

    [Fact]
    public void OutOfBoundsPutsThePlayerBackAtTheStart()
    {
        Rig.Build();
        var start = new GameObject("Start").transform;
        start.position = new Vector3(0, 1, -5);
        // The trigger lies at z 3 across the walking path, and the start point is at z -5.
        var bounds = Rig.Solid<OutOfBoundsTeleport>("OutOfBounds", new Vector3(0, 1, 3), 0, new Vector3(10, 4, 1));
        bounds.GetComponent<BoxCollider>().isTrigger = true;
        EngineHost.Set(bounds, "startingPoint", start);

        EngineHost.SetAxis("Vertical", 1);
        EngineHost.RunSeconds(0.6f);
        // The player is inactive right after being moved to the start, and is active again with
        // movement enabled 0.2 s later.
        Assert.False(Rig.Player.activeSelf);
        Assert.Equal(start.position, Rig.Player.transform.position);
        EngineHost.SetAxis("Vertical", 0);
        EngineHost.RunSeconds(0.2f);
        Assert.True(Rig.Player.activeSelf && Rig.Movement.IsActive);
    }
}

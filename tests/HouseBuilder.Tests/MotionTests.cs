/*
 * Two timing tests on a built player rig, both advanced by EngineHost's clock. The first aims at a
 * door and uses InteractGeneral to turn a separate hinge open and back. The second runs camera
 * shake, a player-facing sign, a looping lift and a layer blinker together and samples each at set
 * times.
 */
using UnityEngine;
using Xunit;

public class MotionTests : GameTest
{
    [Fact]
    public void AimedDoorTurnsOpenAndBackWithInteractGeneral()
    {
        Rig.Build();
        var hinge = new GameObject("Hinge").transform;
        var door = Rig.Solid<TransformInteractionObject>("Door", new Vector3(0, 1.5f, 1.5f), Rig.GeneralInteractable, new Vector3(1, 2, 0.1f));
        // Each pair is written by field name onto the door before aiming, so the rotation is
        // applied to the hinge transform, not to the door.
        foreach (var (field, value) in new (string, object)[] { ("useRotation", true), ("endRotation", new Vector3(0, 90, 0)), ("targetObject", hinge), ("animationTime", 0.5f) })
            EngineHost.Set(door, field, value);
        Rig.Aim(door);
        Assert.Equal("Press F to use", Rig.PromptText("generalInteraction"));

        Rig.Perform("InteractGeneral");
        EngineHost.RunSeconds(0.5f);
        // Half a second equals animationTime, so the hinge has reached 90 degrees and the door no
        // longer reports its start value.
        Assert.Equal((90f, false), ((float)System.Math.Round(hinge.localEulerAngles.y), door.IsOnStartValue));
        Rig.Perform("InteractGeneral");
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0f, hinge.localEulerAngles.y, 1);
        Assert.True(door.IsOnStartValue);
    }

    [Fact]
    public void ShakeFacingLoopingAndLayerSwitching()
    {
        Rig.Build();
        var shake = Scenery.Make<CameraShake>("Shake", null, ("shakeDuration", 0.5f));
        var sign = Scenery.Make<FacePlayer>("Sign");
        sign.transform.position = new Vector3(5, 1, 0);
        sign.player = Rig.Player.transform;
        var lift = Scenery.Make<LoopingMovement>("Lift");
        lift.SetMovementParameters(Vector3.zero, new Vector3(0, 4, 0), 2);
        var blink = Scenery.Make<LayerChanger>("Blink", null, ("additionalLayerName", "Interactable"));

        shake.DoCameraShake();
        EngineHost.RunSeconds(0.1f);
        Assert.NotEqual(Vector3.zero, Rig.VirtualCamera.transform.localPosition);
        // Blinker layer: 0 at 0.1 s, Interactable at 0.35 s, back to 0 at 0.6 s; the shake offset
        // is gone after its 0.5 s duration.
        Assert.Equal(0, blink.gameObject.layer);
        EngineHost.RunSeconds(0.25f);
        Assert.Equal(Rig.Interactable, blink.gameObject.layer);
        EngineHost.RunSeconds(0.25f);
        Assert.Equal(0, blink.gameObject.layer);
        Assert.Equal(Vector3.zero, Rig.VirtualCamera.transform.localPosition);
        // At 0.6 s the lift is 0.6/2 of the way from 0 to 4, which is 1.2.
        Assert.Equal(1.2f, lift.transform.position.y, 1);
        EngineHost.RunSeconds(1.42f);
        // After 2.02 s in total it is back near 0, so the 2 s cycle restarts from the start point.
        Assert.InRange(lift.transform.position.y, 0, 0.1f);
        Assert.Equal(270f, sign.transform.eulerAngles.y, 0);
    }
}

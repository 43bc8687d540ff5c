/*
 * Drives the digging feature end to end on a flat generated terrain. `Ground` builds the terrain,
 * its collider, a hidden dirt stack with an arrow and a hidden hole-filling confirmation, then
 * hands them to a new `DiggingController`. The test digs with a held shovel and checks three
 * things: the dirt stack grows, the working heights sink while the original data stays put, and
 * filling is refused until the tutorial has passed and the underground cable spot is taken.
 * Confirming the fill restores the original terrain and counts the quest objective.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DiggingTests : GameTest
{
    private static DiggingController Ground()
    {
        // A 33-sample heightmap over 20 m puts one sample every 0.625 m, so the hole at x 0, z 1.2
        // lands on sample (16, 18): (0 + 10) / 0.625 = 16 and (1.2 + 10) / 0.625 ≈ 18.
        var data = new TerrainData { heightmapResolution = 33, alphamapResolution = 32, size = new Vector3(20, 10, 20) };
        data.terrainLayers = new TerrainLayer[4];
        var flat = new float[33, 33];
        // Every sample is set to 0.1, which is 1 m of the 10 m height. With the terrain at y -1,
        // the ground surface sits at y 0, where the hole is aimed.
        for (int i = 0; i < 33 * 33; i++) flat[i / 33, i % 33] = 0.1f;
        data.SetHeights(0, 0, flat);
        var terrain = new GameObject("Terrain", typeof(Terrain), typeof(TerrainAction)) { layer = Rig.ToolTarget };
        terrain.transform.position = new Vector3(-10, -1, -10);
        var collider = terrain.AddComponent<TerrainCollider>();
        collider.terrainData = data;
        var stack = Rig.Solid<DirtStack>("DirtStack", new Vector3(1, 0, 1.5f), Rig.Interactable);
        // The stack starts inactive; the end of the test expects it inactive again once the hole
        // is filled.
        stack.gameObject.SetActive(false);
        EngineHost.Set(stack, "arrow", Scenery.Make<IndicationArrow>("Arrow"));
        var confirmation = Scenery.Make<HoleFillingConfirmation>("HoleFilling");
        confirmation.GetComponentInChildren<Canvas>().enabled = false;
        confirmation.gameObject.SetActive(false);
        // The rig's floor is switched off, so the terrain is the surface under the aim.
        Rig.Floor.enabled = false;
        return Scenery.Make<DiggingController>("Digging", null, ("terrain", terrain.GetComponent<Terrain>()), ("originalTerrainData", data),
            ("terrainCollider", collider), ("dirtStack", stack), ("holeFillingConfirmation", confirmation));
    }

    [Fact]
    public void ShovelDigsAndFillingRestoresTheTerrainOnceTheCableIsIn()
    {
        // Set first so the shovel prompt and digging are not held back by the gameplay tutorial.
        TutorialManager.gameplayTutorialPassed = true;
        Rig.Build();
        Quest quest = Rig.Quest(QuestObjectiveType.DugHoleFilling);
        DiggingController digging = Ground();
        Transform dirt = digging.dirtStack.transform;
        var shovel = Rig.Hold<ShovelItem>("Item_Shovel", ("digRadius", 1f), ("draggingUsage", true), ("useInterval", 0.2f));
        shovel.animator = shovel.gameObject.AddComponent<Animator>();
        var hole = new Vector3(0, 0, 1.2f);
        Rig.Aim(hole);
        Assert.Equal("Press LMB to dig", Rig.PromptText("action"));

        EngineHost.HoldAction("Use");
        EngineHost.RunSeconds(1f);
        // Holding Use for one second gives four digs of 0.06 each on the stack's x scale. The
        // release below must also clear the animator's IsUsed flag.
        Assert.Equal(4 * 0.06f, dirt.localScale.x, 4);
        Assert.True(shovel.animator.GetBool("IsUsed"));
        EngineHost.ReleaseAction("Use");
        EngineHost.RunFrames(1);
        Assert.False(shovel.animator.GetBool("IsUsed"));
        Rig.Click();
        // The single click adds a fifth dig, so the scale reads 5 × 0.06.
        Assert.Equal(5 * 0.06f, dirt.localScale.x, 4);
        Assert.True(digging.terrainData.GetHeights(16, 18, 1, 1)[0, 0] < 0.1f);
        // Digging lowers the terrain's working data only; the original data keeps 0.1 at the same
        // sample, which lets it be restored later.
        Assert.Equal(0.1f, digging.originalTerrainData.GetHeights(16, 18, 1, 1)[0, 0]);
        Assert.True(digging.IsPointInDugHole(hole));

        Rig.Aim(digging.dirtStack);
        Assert.Equal("Press E to fill the hole", Rig.PromptText("interaction"));
        // With the tutorial not yet passed, Interact on the stack must not open the confirmation.
        TutorialManager.gameplayTutorialPassed = false;
        Rig.Perform("Interact");
        Assert.False(digging.holeFillingConfirmation.gameObject.activeSelf);
        TutorialManager.gameplayTutorialPassed = true;

        // The cable end is taken by a connector; from here the stack can be filled.
        digging.powerTargetPoint = Rig.Solid<UndergroundCableSpot>("CableEnd", new Vector3(5, 0, 5));
        digging.powerTargetPoint.takenByAnotherConnector = true;
        Rig.Aim(hole);
        // Once the cable is in, a click at the hole no longer digs, so the scale stays at five
        // digs.
        Rig.Click();
        Assert.Equal(5 * 0.06f, dirt.localScale.x, 4);
        Rig.Aim(digging.dirtStack);
        Rig.Perform("Interact");
        Assert.True(digging.holeFillingConfirmation.gameObject.activeSelf);
        // While the confirmation is open, the cursor is unlocked and player movement is off.
        Assert.Equal((CursorLockMode.None, false), (Cursor.lockState, Rig.Movement.IsActive));

        var confirm = Scenery.Make<Button>("Confirm", digging.holeFillingConfirmation.transform);
        // The button is wired to `RestoreOriginalTerrain` so the click goes through the UI path.
        confirm.onClick.AddListener(digging.holeFillingConfirmation.RestoreOriginalTerrain);
        EngineHost.Click(confirm);
        EngineHost.RunFrames(1);
        // Restoring swaps the original `TerrainData` instance back into the terrain, not a copy.
        Assert.Same(digging.originalTerrainData, digging.terrain.terrainData);
        Assert.Equal(1, quest.objectives[0].currentAmount);
        // Filling hides the dirt stack and the confirmation and destroys the indication arrow.
        Assert.False(dirt.gameObject.activeSelf || Object.FindObjectOfType<IndicationArrow>() || digging.holeFillingConfirmation.gameObject.activeSelf);
        Assert.Equal((CursorLockMode.Locked, true), (Cursor.lockState, Rig.Movement.IsActive));
    }
}

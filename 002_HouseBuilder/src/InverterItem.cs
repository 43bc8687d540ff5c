/*
 * Places a solar inverter from the held item, either onto a quest-provided marker or freely onto
 * any wall the player aims at. While the player aims at a wall, ShowPreview positions a ghost copy
 * with the same offset math that SpawnInverter later applies. CheckForCollisions then tints the
 * ghost red or green and stores the result in isColliding, which Use and SpawnInverter read to
 * refuse placement. That flag keeps the result of the last preview call, so the block reflects
 * whichever spot was previewed most recently. A successful placement consumes the inventory item,
 * plays sounds and advances the quest's inverter objective when a quest is running.
 */
using HouseBuilder.Interactions;
using UnityEngine;
public class InverterItem : UtilityItem
{
        public Inverter inverterPrefab;
        public GameObject inverterPreviewPrefab;
        [Space]
        protected GameObject inverterPreview;
        /// <summary>
        /// Result of the last CheckForCollisions call. When true, it blocks free wall placement and
        /// the ghost is painted red.
        /// </summary>
        protected bool isColliding;
        /// <summary>
        /// Number of overlapping colliders tolerated before the ghost counts as colliding. For
        /// example, with 1 here, an overlap that returns 2 colliders marks the spot as blocked.
        /// </summary>
        [SerializeField]
        protected int insideCollidersCount;
        /// <summary>
        /// Applied after the surface nudge. Each component is mirrored when the matching component
        /// of the hit normal is negative; see SpawnInverter.
        /// </summary>
        [Space]
        public Vector3 localOffset;
 
        public override void Use(IToolAction toolAction, RaycastHit hit)
        {
            // In predefined-element quests the only valid target is an InverterQuestPreview.
            // Placement copies that marker's pose, hides the marker and skips the collision check.
            if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedSolarElements)
            {
                if (toolAction is InverterQuestPreview inverterQuestPreview)
                {
                    SpawnInverter(inverterQuestPreview.transform.position, inverterQuestPreview.transform.rotation);
                    inverterQuestPreview.gameObject.SetActive(false);
                    Singleton<InventoryController>.Instance.RemoveItem();
                    DependencyManager.audioManager.PlayItemSound(itemSound);
                    if (particleEffect != null)
                    {
                        Instantiate(particleEffect, transform.position, Quaternion.identity);
                    }
                }
                else if (TutorialManager.gameplayTutorialPassed)
                {
                    // The wrong-target hint appears only once the gameplay tutorial is done;
                    // before that, the click is silently ignored.
                    Singleton<TutorialManager>.Instance.ShowTutorial("WrongPlacement");
                }
            }
            else if (toolAction is Wall)
            {
                // Uses the colliding state from the most recent preview, so an occupied spot is
                // rejected before the item is removed from the inventory.
                if (isColliding)
                {
                    return;
                }
                SpawnInverter(hit.point, hit.normal);
                Singleton<InventoryController>.Instance.RemoveItem();
                DependencyManager.audioManager.PlayItemSound(itemSound);
                if (particleEffect != null)
                {
                    Instantiate(particleEffect, transform.position, Quaternion.identity);
                }
            }
        }

        /// <summary>
        /// Creates the inverter against a wall so that its forward axis points along the surface
        /// normal, then clears the ghost.
        /// </summary>
        private void SpawnInverter(Vector3 position, Vector3 normal)
        {
            if (isColliding)
            {
                return;
            }
            HidePreview();
            Destroy(inverterPreview);
            // Mirrors localOffset per axis by the sign of the normal. For example, offset (0.1, 0,
            // 0.2) with normal (0, 0, -1) gives (0.1, 0, -0.2), because a zero component counts as
            // positive.
            var localGeneratorOffset = new Vector3(normal.x >= 0 ? localOffset.x : -localOffset.x, normal.y >= 0 ? localOffset.y : -localOffset.y, normal.z >= 0 ? localOffset.z : -localOffset.z);
            // The 0.01 nudge along the normal lifts the object off the surface. ShowPreview
            // applies the same nudge and offset, so the placed inverter lands where the ghost
            // stood.
            position += normal * 0.01f;
            var generator = Instantiate(inverterPrefab, position, Quaternion.identity);
            // Orientation is set from the normal first, and the offset is then added in world
            // space. After that, the model is spun 180 degrees about its own forward axis.
            generator.transform.forward = normal;
            generator.transform.position += localGeneratorOffset;
            generator.transform.Rotate(new Vector3(0, 0, 180)); 
            DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
            // The objective is counted only while a quest is active; freeform placement outside
            // quests advances nothing.
            if (QuestManager.currentQuest != null)
            {
                DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarInverterPlacing);
            }
        }
        /// <summary>
        /// Quest-marker variant: it uses the marker's exact position and rotation, and leaves item
        /// removal and particles to Use.
        /// </summary>
        private void SpawnInverter(Vector3 position, Quaternion rotation)
        {
            Instantiate(inverterPrefab, position, rotation);
            DependencyManager.audioManager.PlaySound(Sound.PlacingBoxOnWall);
            if (QuestManager.currentQuest != null)
            {
                DependencyManager.questManager.IncrementCurrentQuestObjective(QuestObjectiveType.SolarInverterPlacing);
            }
        }
 
        public override void ShowPreview(IToolAction toolAction, RaycastHit hit)
        {
            // Only wall targets get a ghost; any other target hides it.
            if (toolAction is Wall)
            {
                var localGeneratorOffset = new Vector3(hit.normal.x >= 0 ? localOffset.x : -localOffset.x, hit.normal.y >= 0 ? localOffset.y : -localOffset.y, hit.normal.z >= 0 ? localOffset.z : -localOffset.z);
                // hit is a by-value copy, so overwriting its point affects only this call and the
                // base preview, which now receives the adjusted position.
                hit.point = hit.point + hit.normal * 0.01f + localGeneratorOffset;

                base.ShowPreview(toolAction, hit);
                // The ghost is created once and reused across frames. SpawnInverter destroys it,
                // and the next wall preview rebuilds it.
                if (inverterPreview == null)
                {
                    inverterPreview = Instantiate(inverterPreviewPrefab);
                }
            
                inverterPreview.transform.position = hit.point;
                inverterPreview.transform.forward = hit.normal;
                inverterPreview.transform.Rotate(new Vector3(0, 0, 180));
                inverterPreview.gameObject.SetActive(true);
                // Runs after the pose is set, so the overlap test and the tint reflect the current
                // spot.
                CheckForCollisions();
            }
            else
            {
                HidePreview();
            }
        }

        public override void HidePreview()
        {
            base.HidePreview();
            // The ghost may not exist yet, or may have been destroyed by placement.
            if (inverterPreview != null)
            {
               
            inverterPreview.gameObject.SetActive(false);
            }
        }

        private void CheckForCollisions()
        {
            // Predefined-element quests force the colliding state, so the ghost shows red and free
            // wall placement stays blocked for as long as that quest runs.
            if (QuestManager.currentQuest != null && QuestManager.currentQuest.usePredefinedSolarElements)
            {
                isColliding = true;
            }
            else
            {
                // Uses an oriented box at the ghost's pose, with its size taken from the
                // world-space bounds extents of the ghost's collider. Every collider the box
                // touches is counted against insideCollidersCount.
                var colliders = Physics.OverlapBox(inverterPreview.transform.position, inverterPreview.GetComponent<Collider>().bounds.extents, inverterPreview.transform.rotation);
                isColliding = colliders.Length > insideCollidersCount;
           
            }
            
            // Every material on every child MeshRenderer is recoloured, so the whole ghost turns
            // red when blocked and green when free.
            var inverterRenderers = inverterPreview.GetComponentsInChildren<MeshRenderer>();
            foreach (var inverterRenderer in inverterRenderers)
            {
                foreach (var mat in inverterRenderer.materials)
                {
                    mat.color = isColliding ? Color.red : Color.green;
                } 
            }
        }
    }

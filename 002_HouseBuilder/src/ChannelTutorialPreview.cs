/*
 * Channel tutorial marker that, when used, leaves the tutorial controller's list and hides itself;
 * if the list is then empty and Drill_2 is the current tutorial, the first cable tutorial is
 * shown.
 */
using UnityEngine;

public class ChannelTutorialPreview : MonoBehaviour, IToolAction
{
    public void UseChannel()
    {
        // A marker already removed is ignored, so repeated uses neither hide it again nor recount
        // the list.
        if (Singleton<GameplayTutorialController>.Instance.channelTutorialPreviews.Contains(this))
        {
            Singleton<GameplayTutorialController>.Instance.channelTutorialPreviews.Remove(this);
            gameObject.SetActive(false);

            if (Singleton<GameplayTutorialController>.Instance.channelTutorialPreviews.Count == 0 && Singleton<TutorialManager>.Instance.IsCurrentTutorial("Drill_2"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowCableTutorial_1();
            }
        }
    }
}

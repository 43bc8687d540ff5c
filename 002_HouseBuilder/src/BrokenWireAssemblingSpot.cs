/*
 * Assembling spot for a broken wire that assembles only when a ray from the screen centre passes
 * through a ChannelElement and the required item, if one is set, is equipped. With the wrong item
 * it logs a message and, once the gameplay tutorial is passed, shows the equip-item tutorial.
 */
using HouseBuilder.Assembling;
using HouseBuilder.Player;
using UnityEngine;
using UnityEngine.InputSystem.HID;

public class BrokenWireAssemblingSpot : AssemblingSpot
{
    public override void Interact()
    {
        if (!IsAvailable) return;

        if (IsChannelHit())
        {
            if (assemblingItem == null || ActionController.CurrentItem?.item == assemblingItem)
            {
                Assemble();
            }
            else
            {
                Debug.Log("You don't have the proper item equipped");

                if (TutorialManager.gameplayTutorialPassed)
                {
                    Singleton<TutorialManager>.Instance.ShowTutorial("EquipItem");
                }
            }
        }
    }

    public bool IsChannelHit()
    {
        bool result = false;

        // Every collider along the ray is checked, not just the nearest, so a ChannelElement
        // behind another object still counts.
        var ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2));
        RaycastHit[] hits = Physics.RaycastAll(ray);
       
        foreach (var hit in hits)
        {
            Debug.Log("Hit: " + hit.collider.name);
            if (!result)
            {
                result = hit.collider.GetComponent<ChannelElement>() != null;
            }
        }
       
        return result;
    }
}

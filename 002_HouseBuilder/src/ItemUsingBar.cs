/*
 * Shows the held item's icon and remaining using value on a slider that runs from 0 to the item's
 * usingUnit. It hides itself for a null item or one that doesn't use units.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUsingBar : MonoBehaviour
{
    [SerializeField] private Image itemIcon;
    [SerializeField] private Slider usingBar;
    [SerializeField] private TMP_Text usingItemLabel;

    private UtilityItem usingItem;

    public void SetUsingBar(UtilityItem item)
    {
        if (item == null || item.item.useUsingUnit == false)
        {
            Hide();
            return;
        }

        usingItem = item;
        itemIcon.sprite = item.item.icon;
        usingBar.minValue = 0f;
        usingBar.maxValue = item.item.usingUnit;
        usingBar.value = item.currentUsingValue;
        
        Show();
    }

    /// <summary>
    /// Sets the slider directly, and the Slider clamps the value to its range.
    /// </summary>
    public void UpdateUsingValue(float value) => usingBar.value = value;
    
    public void Show() => gameObject.SetActive(true);

    public void Hide() => gameObject.SetActive(false);
}

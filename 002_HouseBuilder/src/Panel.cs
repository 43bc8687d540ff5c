using UnityEngine;

/// <summary>
/// One of the menu's panels; PanelController keeps only the shown one active.
/// </summary>
public class Panel : MonoBehaviour
{
}

/*
 * Shows exactly one panel from the serialized list at a time and offers an application quit.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelController : MonoBehaviour
{
    [SerializeField] private List<Panel> panels;
    private Panel currentPanel;

    private void Start()
    {
        // A ShowPanel call made before Start keeps its choice; otherwise the first panel is shown,
        // which needs a non-empty list.
        if (currentPanel == null)
            ShowPanel(panels[0]);
    }
    public void ShowPanel(Panel panelToShow)
    {
        currentPanel = panelToShow;

        foreach (Panel panel in panels)
        {
            // A panel that is not in the list leaves every listed panel hidden.
            panel.gameObject.SetActive(panel == panelToShow);
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }
}

/*
 * Makes a power source a tool target whose prompt is always empty.
 */
using UnityEngine;

public class PowerSource : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        return string.Empty;
    }
}

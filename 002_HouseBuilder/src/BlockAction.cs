/*
 * Tool action component whose prompt text is always an empty string.
 */
using UnityEngine;

public class BlockAction : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        return string.Empty;
    }
}

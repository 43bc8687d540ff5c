/*
 * Tool action component whose prompt text is always an empty string.
 */
using DG.Tweening;
using UnityEngine;

public class Roof : MonoBehaviour, IToolAction
{
    public string GetToolPrompt()
    {
        return string.Empty;
    }
}

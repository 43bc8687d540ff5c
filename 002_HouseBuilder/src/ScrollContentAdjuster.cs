/*
 * When the component is disabled, every listed content RectTransform snaps back to anchored
 * position zero, so each one reopens at that origin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollContentAdjuster : MonoBehaviour
{
    public List<RectTransform> contents;

    private void OnDisable()
    {
        foreach (var content in contents)
        {
            content.anchoredPosition = Vector2.zero;
        }
    }
}

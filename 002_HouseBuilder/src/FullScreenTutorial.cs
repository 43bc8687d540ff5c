/*
 * Data assets for a full-screen tutorial: an ordered list of pages, each with a translation key
 * and an optional image and video.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Video;

[CreateAssetMenu(menuName = "Tutorial/Full Screen Tutorial")]
public class FullScreenTutorial : Tutorial
{
    public List<FullScreenTutorialPage> fullScreenPages;
}

[Serializable]
public class FullScreenTutorialPage
{
    public string contentTranslationKey;
    public Sprite pageImage;
    public VideoClip pageVideo;
}

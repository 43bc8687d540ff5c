/*
 * Data assets for a tip tutorial: pages with a translation key and an optional item whose icon is
 * shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;

[CreateAssetMenu(menuName = "Tutorial/Tip Tutorial")]
public class TipTutorial : Tutorial
{
    public List<TipTutorialPage> tutorialPages;
}

[Serializable]
public class TipTutorialPage
{
    public string pageTranslationKey;
    public Item itemToDescribe;
}

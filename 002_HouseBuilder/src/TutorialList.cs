/*
 * Tutorial collection asset, created from the Tutorial menu, whose lookup returns the first
 * element with a matching tutorialName, or null when none matches.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialList", menuName = "Tutorial/Tutorial List")]
public class TutorialList : Collection<Tutorial>
{
    public Tutorial GetTutorial(string nameOfTutorial)
    {
        foreach (var tutorial in elements)
        {
            if (tutorial.tutorialName == nameOfTutorial)
            {
                return tutorial;
            }
        }
        return null;
    }
}

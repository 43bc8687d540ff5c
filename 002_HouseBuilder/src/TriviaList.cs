/*
 * Asset holding a list of trivia entries, each with a title and a description.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TriviaList", menuName = "Trivia/Trivia List")]
public class TriviaList : ScriptableObject
{
    public Trivia[] trivias;

    [System.Serializable]
    public class Trivia
    {
        public string title;
        public string description;
    }
}

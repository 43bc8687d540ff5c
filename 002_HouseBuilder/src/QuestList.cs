/*
 * A quest list asset created from the asset menu. QuestManager walks it to load saved scores.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Quest System/Quest List")]
public class QuestList : Collection<Quest>{}

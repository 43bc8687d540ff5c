/*
 * Asset that pairs a display name with the prefab to assemble and an instruction sprite.
 */
using UnityEngine;

namespace HouseBuilder.Assembling
{
    [CreateAssetMenu(menuName = "Assembling data", fileName = "AssemblyData.asset")]
    public class AssemblingData : ScriptableObject
    {
        public string objectName;
        public Assemblable assemblingObject;
        public Sprite assemblingInstruction;
    }
}

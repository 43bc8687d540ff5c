/*
 * Marks an object as an aluminum element of a set type, registering it with the controller and
 * destroying it on removal.
 */
using UnityEngine;

public class AluminumElementAction : MonoBehaviour
{
    float destroyDelay;
    [SerializeField] public AluminumElementType elementType;

    private void Start()
    {
        if (Singleton<AluminumCablesController>.Instance != null)
        {
            Singleton<AluminumCablesController>.Instance.AddCable(this);
        }
    }

    public void DestroyCable()
    {
        Destroy(gameObject, destroyDelay);
    }
}

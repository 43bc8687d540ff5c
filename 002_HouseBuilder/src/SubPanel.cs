/*
 * Raises onSubPanelShowed when this component becomes enabled and onSubPanelHid when it is
 * disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class SubPanel : MonoBehaviour
{
    public UnityEvent onSubPanelShowed;
    public UnityEvent onSubPanelHid;

    private void OnEnable()
    {
        onSubPanelShowed.Invoke();
    }
    private void OnDisable()
    {
        onSubPanelHid.Invoke();
    }
}

/*
 * Base view storing its model; an override that skips base.SetViewData leaves Model unset.
 */
using UnityEngine;

public abstract class View<ModelType> : MonoBehaviour
{
    private ModelType model;

    public ModelType Model => model;

    public virtual void SetViewData(ModelType data)
    {
        model = data;
    }
}

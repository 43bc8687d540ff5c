using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one view per model of its collection, from a prefab under a parent. A new collection
/// replaces the views; a null one leaves the list empty.
/// </summary>
public class ListView<TView, TModel, TCollection> : MonoBehaviour
    where TView : View<TModel>
    where TCollection : Collection<TModel>
{
    public TCollection collection;

    [Space]
    [SerializeField] private TView viewPrefab;
    [SerializeField] private Transform viewsParent;

    private List<TView> views = new List<TView>();

    /// <summary>
    /// Builds the views of the collection set in the inspector.
    /// </summary>
    private void Start()
    {
        SetCollection(collection);
    }

    public void SetCollection(TCollection newCollection)
    {
        collection = newCollection;

        // Destroy is deferred to the end of the frame, so old views are gone from the list at
        // once but disappear a frame later.
        foreach (TView view in views)
        {
            Destroy(view.gameObject);
        }
        views.Clear();

        if (collection == null)
        {
            return;
        }

        foreach (TModel model in collection.elements)
        {
            TView view = Instantiate(viewPrefab, viewsParent);
            view.SetViewData(model);
            views.Add(view);
        }
    }
}

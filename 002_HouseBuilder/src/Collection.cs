/*
 * ScriptableObject asset holding a serialized list of models, enumerable directly so callers can
 * foreach over the asset itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Collection<ModelType> : ScriptableObject, IEnumerable<ModelType>
{
    public List<ModelType> elements;

    public IEnumerator GetEnumerator() => elements.GetEnumerator();

    IEnumerator<ModelType> IEnumerable<ModelType>.GetEnumerator() => elements.GetEnumerator();
}

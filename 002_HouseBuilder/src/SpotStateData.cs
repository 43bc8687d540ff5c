/*
 * Shows the sprite matching a connector state, chosen from inspector pairs of state and sprite,
 * starting at NotConnected.
 */
using HouseBuilder;
using UnityEngine;


/// <summary>
/// Holds sprites for connector states. Used to visualize state of connection spot.
/// </summary>
public class SpotStateData : MonoBehaviour
{
    [Header("Status visualization")] [SerializeField]
    StateData[] stateDatas;

    [SerializeField] SpriteRenderer statusSpriteRenderer;

    private void Start()
    {
        SetSpriteByState(ConnectorState.NotConnected);
    }

    /// <summary>
    /// Every entry is checked, so with duplicate states the last match wins; a state with no entry
    /// leaves the sprite unchanged.
    /// </summary>
    public void SetSpriteByState(ConnectorState state)
    {
        foreach (var data in stateDatas)
        {
            if (data.state == state)
            {
                statusSpriteRenderer.sprite = data.stateImage;
            }
        }
    }

    [System.Serializable]
    struct StateData
    {
        public Sprite stateImage;
        public ConnectorState state;

        public StateData(Sprite stateImage, ConnectorState state)
        {
            this.stateImage = stateImage;
            this.state = state;
        }
    }
}

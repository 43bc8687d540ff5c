/*
 * Holds a conjunction's cable type and taken state, and raises the static ConjuctionConnected
 * event every time Taken is set to true, repeats included. The interior spot starts hidden.
 */
using UnityEngine;
using System;
using HouseBuilder.Player;

public class SolarConjunction : MonoBehaviour
{
    public SolarCableType establishedCableType;

    public SolarConjuctiveSpot interiorSpot;
    
    [SerializeField] private bool taken;

    public bool Taken
    {
        set
        {
            taken = value;

            if (taken) ConjuctionConnected?.Invoke();
        }
        get
        {
            return taken;
        }
    }

    public static event Action ConjuctionConnected;

    private void Awake()
    {
        interiorSpot.gameObject.SetActive(false);
    }
}

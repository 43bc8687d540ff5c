/*
 * Shows only the assembling spot that matches the item the player swaps to, hides the others, and
 * makes it the parent pattress controller's current spot. Start indexes the spots by their
 * assembling item and hides them all; each item swap then looks up that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HouseBuilder.Assembling;
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemDependantAssemblingSpot : MonoBehaviour
{
    private Dictionary<Item, AssemblingSpot> spotDict = new Dictionary<Item, AssemblingSpot>();
    [SerializeField] private AssemblingSpot[] spotsToConsider;
    private PattresCablesController pattresCablesController;

    private void Start()
    {
        pattresCablesController = GetComponentInParent<PattresCablesController>();
        HouseBuilder.Player.ActionController.ItemSwaped += CheckCurrentItem;

        foreach (AssemblingSpot currentSpot in spotsToConsider)
        {
            // Spots sharing an item overwrite each other here, so the last one listed wins.
            spotDict[currentSpot.assemblingItem] = currentSpot;
            currentSpot.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        HouseBuilder.Player.ActionController.ItemSwaped -= CheckCurrentItem;
    }

    private void CheckCurrentItem(Item item)
    {
        if (item == null)
        {
            return;
        }
        
        // A null item, or one with no spot, leaves whatever spot is shown unchanged.
        if (spotDict.Keys.Contains(item))
        {
           foreach (AssemblingSpot currentSpot in spotDict.Values)
           {
               currentSpot.gameObject.SetActive(false);
           }

           pattresCablesController.CurrentSpot = spotDict[item];
           spotDict[item].gameObject.SetActive(true);
        }
    }
    
    
}

/*
 * Base asset for tutorials. alreadySeen is stored through DataManager under tutorialName and
 * defaults to false, so tutorials with the same name share the flag.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class Tutorial : ScriptableObject
{
    public string tutorialName;
    public bool repeatable;

    [Space] public Sprite tutorialIcon;

    [Space] public UnityAction startAction;
    public UnityAction finishAction;

    public bool alreadySeen
    {
        get { return DataManager.LoadData(tutorialName, false); }
        set { DataManager.SaveData(tutorialName, value); }
    }
}

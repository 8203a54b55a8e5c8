/*
 * Holds IAS_Grouping, a serializable pairing of a screen id with a list of slot id strings;
 * assigning SlotIDs replaces the whole list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


#region NGUI Advertisements stuff

[System.Serializable]
public class IAS_Grouping
{
    public int ScreenID { get; set; }
    private System.Collections.Generic.List<string> _SlotIDs = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> SlotIDs
    {
        get { return this._SlotIDs; }
        set { this._SlotIDs = value; }
    }
}
#endregion

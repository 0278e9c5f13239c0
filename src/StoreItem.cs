/*
 * Serializable store entry that pairs an ID with an array of plans.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreItem
{
    public string ID;
    public StoreItemPlan[] Plans;
}

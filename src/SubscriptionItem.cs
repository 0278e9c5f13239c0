/*
 * Serializable subscription offer: an ID, a period, a price and a discount.
 */
using System;
using UnityEngine;

[Serializable]
public class SubscriptionItem
{
    public string ID;
    public int Period;
    public int Price;
    public float Discount;
}

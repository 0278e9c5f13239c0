/*
 * Serializable bank offer data: coin and emerald amounts, price and discount.
 */
using System;
using UnityEngine;

[Serializable]
public class BankItem
{
    public string ID;
    public int Coins;
    public int Emeralds;
    public int Price;
    public float Discount;
}

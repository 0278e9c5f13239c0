/*
 * Provides SafeFloat and SafeInt, which hold a number only in a keyed form and decode it on every
 * read. TestSafe logs three sample results.
 */
using System;
using UnityEngine;

public class TestSafe
{
    public TestSafe()
    {
        Debug.Log(new SafeFloat(123f));
        // 45 has no implicit conversion to SafeFloat, so this adds as floats and logs 168. The
        // next line compares 123 with 45 and logs False.
        Debug.Log(new SafeFloat(123f) + 45);
        Debug.Log(new SafeFloat(123f) == 45);
    }
}

/// <summary>
/// Keeps the value's bits mixed with a random key, so it is never stored as-is in memory. Get
/// unmixes them again, exactly. Every operator builds a new value with a new key.
/// </summary>
public struct SafeFloat : ISafe<float>
{
    private readonly int key;
    private readonly int value;

    public SafeFloat(float value = 0f)
    {
        // Integer Random.Range excludes its maximum, so the key falls in -100..99. The float's raw
        // bits are XORed with it.
        this.key = UnityEngine.Random.Range(-100, 100);
        this.value = BitConverter.SingleToInt32Bits(value) ^ key;
    }

    public static SafeFloat operator +(SafeFloat A, SafeFloat B) => new SafeFloat(A.Get() + B.Get());
    public static SafeFloat operator -(SafeFloat A, SafeFloat B) => new SafeFloat(A.Get() - B.Get());
    public static SafeFloat operator *(SafeFloat A, SafeFloat B) => new SafeFloat(A.Get() * B.Get());
    public static SafeFloat operator /(SafeFloat A, SafeFloat B) => new SafeFloat(A.Get() / B.Get());
    public static SafeFloat operator ++(SafeFloat A) => new SafeFloat(A.Get() + 1);
    public static SafeFloat operator --(SafeFloat A) => new SafeFloat(A.Get() - 1);


    public float Get() => BitConverter.Int32BitsToSingle(value ^ key);
    public override string ToString() => Get().ToString();

    /// <summary>
    /// The conversion is implicit to float but only explicit from float, so SafeFloat operands mix
    /// with plain numbers as floats.
    /// </summary>
    public static implicit operator float(SafeFloat A) => A.Get();
    public static explicit operator SafeFloat(float A) => new SafeFloat(A);
}

public struct SafeInt : ISafe<int>
{
    private readonly int key;
    private readonly int value;

    public SafeInt(int value = 0)
    {
        // The key falls in -100000..99999, and the value is stored as value + key. For example, 5
        // with a key of 200 is stored as 205, and Get subtracts 200 to return 5. In an unchecked
        // context, overflow wraps both ways and Get still returns the original.
        this.key = UnityEngine.Random.Range(-100000, 100000);
        this.value = value + key;
    }

    public static SafeInt operator +(SafeInt A, SafeInt B) => new SafeInt(A.Get() + B.Get());
    public static SafeInt operator -(SafeInt A, SafeInt B) => new SafeInt(A.Get() - B.Get());
    public static SafeInt operator *(SafeInt A, SafeInt B) => new SafeInt(A.Get() * B.Get());
    /// <summary>
    /// Division truncates toward zero and throws on a zero divisor, whereas SafeFloat gives
    /// infinity or NaN.
    /// </summary>
    public static SafeInt operator /(SafeInt A, SafeInt B) => new SafeInt(A.Get() / B.Get());
    public static SafeInt operator ++(SafeInt A) => new SafeInt(A.Get() + 1);
    public static SafeInt operator --(SafeInt A) => new SafeInt(A.Get() - 1);


    public int Get() => value - key;
    public override string ToString() => Get().ToString();

    public static implicit operator int(SafeInt A) => A.Get();
    public static implicit operator SafeInt(int A) => new SafeInt(A);
}

/*
 * Serializable release channels with fixed values: Release 0, Beta 1 and Alpha 2.
 */
using System;

[Serializable]
public enum ReleaseChannel
{
    Release = 0,

    Beta = 1,

    Alpha = 2,
}

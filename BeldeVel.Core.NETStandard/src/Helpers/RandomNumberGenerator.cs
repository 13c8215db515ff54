/*
 * Random integers from one shared generator, locked because System.Random is not thread-safe.
 */
using System;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class RandomNumberGenerator
{
    private static readonly Random _random = new();

    /// <summary>
    /// From minValue inclusive to maxValue exclusive.
    /// </summary>
    public static int GetRandomNumber(int minValue, int maxValue)
    {
        lock (_random)
        {
            return _random.Next(minValue, maxValue);
        }
    }
}

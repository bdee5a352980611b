/*
 * Clamps a value into min to max. For example, Clamp(12, 0, 10) gives 10. When min exceeds max the
 * result is always min.
 */
using System;

namespace Nest.Core.Util
{
    public static class Mathf
    {
        public static double Clamp(double value, double min, double max) => Math.Max(Math.Min(value, max), min);
        public static decimal Clamp(decimal value, decimal min, decimal max) => Math.Max(Math.Min(value, max), min);
        public static int Clamp(int value, int min, int max) => Math.Max(Math.Min(value, max), min);
    }
}

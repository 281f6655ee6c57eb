/*
 * Two equality comparers let assertions accept float and Vector3 values within an absolute
 * tolerance, 0.01 unless FloatComparer is given another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VectorComparer : IEqualityComparer<Vector3>
{
    public bool Equals(Vector3 a, Vector3 b)
    {
        // Each axis must differ by strictly less than 0.01.
        return Math.Abs(a.x - b.x) < 0.01f && Math.Abs(a.y - b.y) < 0.01f && Math.Abs(a.z - b.z) < 0.01f;
    }

    public int GetHashCode(Vector3 v)
    {
        // Every vector hashes to 0, so hashing never separates two values that Equals would
        // accept.
        return 0;
    }
}

public class FloatComparer : IEqualityComparer<float>
{
    private readonly float tolerance;

    public FloatComparer(float tolerance = 0.01f)
    {
        this.tolerance = tolerance;
    }

    public bool Equals(float a, float b)
    {
        return Math.Abs(a - b) < tolerance;
    }

    public int GetHashCode(float f)
    {
        // Constant for the same reason as the vector hash.
        return 0;
    }
}

using UnityEngine;

public static class RandomUtil
{
    /// <summary>
    /// One of the values, each as likely as another; repeating a value makes it likelier.
    /// </summary>
    public static int NextInRange(params int[] values)
    {
        return values[Random.Range(0, values.Length)];
    }
}

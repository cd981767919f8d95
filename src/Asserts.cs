/*
 * Checks that stop the program when something it relies on does not hold.
 */
using System;

public static class Asserts
{
    public static void True(bool condition)
    {
        if (!condition)
        {
            throw new InvalidOperationException("Assertion failed");
        }
    }
}

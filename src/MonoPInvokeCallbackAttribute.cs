/*
 * Marks a method as a native callback; the constructor stores nothing.
 */
using System;
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}

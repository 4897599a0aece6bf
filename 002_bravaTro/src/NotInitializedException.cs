/*
 * Exception with an optional message whose constructors are internal, so only this assembly can
 * create it.
 */
namespace bravaTro
{
    using System;

    internal class NotInitializedException : Exception
    {
        internal NotInitializedException() : base() {}
        internal NotInitializedException(string message) : base(message) {}
    }
}

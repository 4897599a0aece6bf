/*
 * Stand-ins for the UnityEngine attributes that the scripts carry; the stand-in reads none of them.
 */
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

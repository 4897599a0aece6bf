/*
 * Stand-in for the UIWidgets namespace of the UI widget library: the game imports it and uses none
 * of its types, so this marker only lets the import compile.
 */
namespace UIWidgets
{
    internal static class Marker
    {
    }
}

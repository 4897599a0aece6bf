using UnityEngine;

public static class Trace
{
}

/*
 * Local position and scale UISelector gives its cursor on this object.
 */
using UnityEngine;

public class UISelectorProp : MonoBehaviour {
    public Vector3 Position = new Vector3(0f, 0f, 0f);
    public Vector3 Scale = new Vector3(1f, 1f, 1f);
}

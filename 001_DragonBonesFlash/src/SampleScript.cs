/*
 * Checks at start whether external-storage write permission is already granted and, if not, asks
 * for it, logging which of the three outcomes happened.
 */
using UnityEngine;

public class SampleScript : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            Debug.Log("PERMISSION SUCCESS ALWAYS");
        }
        else
        {

            // The first callback runs when the user grants the request, the second when they deny
            // it; both only log.
            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () =>
            {
                Debug.Log("PERMISSION SUCCESS");
            },
            () =>
            {
                Debug.Log("PERMISSION DENIED");
            });
        }
    }
}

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

            UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () =>
            {
                //success
            },
            () =>
            {
                //fail
            });

            LeanTween.delayedCall(gameObject, 1f, () =>
            {
                if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
                {
                    Debug.Log("PERMISSION SUCCESS");
                }
                else
                {
                    Debug.Log("PERMISSION DENIED");

                }
            });
        }
    }
}

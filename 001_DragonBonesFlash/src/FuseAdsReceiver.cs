/*
 * Listens for Fuse SDK session events and records in AdHandlerFuse.DidInitialize whether the
 * session started. The handlers are attached in Awake so they are in place before any Start runs;
 * a login error clears the flag, and the configuration event is only logged.
 */
using UnityEngine;

public class FuseAdsReceiver : MonoBehaviour {

	void Awake ()
    {
        FuseSDK.SessionStartReceived += FuseSDK_SessionStartReceived;
        FuseSDK.SessionLoginError += FuseSDK_SessionLoginError;
        FuseSDK.GameConfigurationReceived += FuseSDK_GameConfigurationReceived;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void Start()
    {
    }

    private void FuseSDK_SessionStartReceived()
    {
        Debug.Log("Fuse Session Started Successfully");
        AdHandlerFuse.DidInitialize = true;
    }
    private void FuseSDK_SessionLoginError(FuseMisc.FuseError error)
    {
        Debug.Log("Fuse Session Error: " + error);
        AdHandlerFuse.DidInitialize = false;
    }
    private void FuseSDK_GameConfigurationReceived()
    {
        Debug.Log("Fuse Game Configuration Received");
    }
}

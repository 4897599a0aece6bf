/*
 * Starts the news download by creating a scene-persistent object carrying NewsFeedDownloadRoutine.
 * It also exposes DidUpdateNews, stored through DataMaskManager under "UpdatedNews" as 1 for true
 * and 0 for false.
 */
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class NewsFeedDownloader : MonoBehaviour
{
    GameObject _newsDownloader = null;

    public static bool DidUpdateNews {
        get {
            return DataMaskManager.GetDecryptedInt("UpdatedNews", 0) == 1;
        }
        set {
            DataMaskManager.SetEncryptedInt("UpdatedNews", value ? 1 : 0);
        }
    }


    void Awake(){
        StartDownloader();
    }

    void StartDownloader(){
        if(_newsDownloader != null)
            return;

        _newsDownloader = new GameObject("CustomNewsDownloader");
        DontDestroyOnLoad(_newsDownloader);


        _newsDownloader.AddComponent<NewsFeedDownloadRoutine>();
    }
}

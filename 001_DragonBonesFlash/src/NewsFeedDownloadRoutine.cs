/*
 * Refreshes the news feed files in the persistent data folder as soon as the component wakes. It
 * downloads the manifest, deletes the images named by the stored manifest when the text differs,
 * fetches each entry's icon and image through a temp_ file, and writes the new manifest last.
 * NewsFeedLoader reads the manifest path and JSON keys defined here. Saving any new image sets
 * NewsFeedDownloader.DidUpdateNews, and the host object is destroyed once the whole update
 * succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class NewsFeedDownloadRoutine : MonoBehaviour
{
    public static readonly string JSON_FILENAME = "newsdata.json";

    public static readonly string JSON_ICON = "icon";
    public static readonly string JSON_IMG = "image";
    public static readonly string JSON_MSG = "message";
    public static readonly string JSON_LINK = "link";

    public static readonly string SERVER_URL = "https://files.studio.example/agentaliens/news/";

    public static readonly string TEMP_PREFIX = "temp_";

    public static string localPath {
        get {
            return Application.persistentDataPath + "/";
        }
    }

    public static string localManifestPath {
        get {
            return Application.persistentDataPath + "/" + JSON_FILENAME;
        }
    }

    /// <summary>
    /// Same containment check as in CustomAd: true only for paths resolving inside the persistent
    /// folder, false on any resolution error.
    /// </summary>
    private static bool IsUnderLocalPath(string filePath) {
        try {
            string baseFull = Path.GetFullPath(localPath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(baseFull, System.StringComparison.Ordinal);
        }
        catch (System.Exception) {
            return false;
        }
    }

    void Awake(){
        StartCoroutine(DownloadAndUpdateFiles());
    }
    
    IEnumerator DownloadAndUpdateFiles () {

        yield return new WaitForEndOfFrame();

        var www = new WWW(SERVER_URL + JSON_FILENAME);

        yield return www;

        if (www.error != null) {
            Debug.LogError("[NewsFeed] Failed to download manifest: " + www.error);

            yield break;
        }

        // Check if local manifest is present
        if(!File.Exists(localManifestPath)){
            // An empty file stands for no previous manifest, and its zero length makes the
            // deletion step below skip it.
            File.WriteAllText(localManifestPath, "");
        }

    
        string manifestText = www.text;
        string oldManifestText = File.ReadAllText(localManifestPath);

        Debug.Log("[NewsFeed] Server Manifest: " + manifestText);

        if (manifestText == oldManifestText) {
            Debug.Log("[NewsFeed] Manifests are identical");
        }
        else {
		
            if(oldManifestText.Length > 0) {
                // Delete old files
                var jsonOldManifest = Json.Deserialize(oldManifestText) as List<object>;
                for (int i = 0; i < jsonOldManifest.Count; i++) {
                    var oldManifestNode = jsonOldManifest[i] as Dictionary<string, object>;

                    // Remove feed image
                    try {
                        var oldIconFile = localPath + oldManifestNode[JSON_ICON];
                        if (IsUnderLocalPath(oldIconFile))
                            File.Delete(oldIconFile);

                        // Remove feed popup image
                        var oldImageFile = localPath + oldManifestNode[JSON_IMG];
                        if (IsUnderLocalPath(oldImageFile))
                            File.Delete(oldImageFile);   
                    }
                    catch(FileNotFoundException) {
                        continue;
                    }
                
                }
		    }
        }


        // A null result means the server text was not a JSON list; the method stops without
        // touching the stored manifest or destroying the host object.
        var jsonImages = Json.Deserialize(manifestText) as List<object>;
        if (jsonImages == null) {
            Debug.LogError("[NewsFeed] Manifest is not a list: " + manifestText);
            yield break;
        }
	
        // Icon and image are handled strictly in order, each download awaited and followed by its
        // rename.
        for (int i = 0; i < jsonImages.Count; i++) {
            var node = jsonImages[i] as Dictionary<string, object>;

            var iconPath = node[JSON_ICON];
            var imagePath = node[JSON_IMG];

            yield return StartCoroutine(downloadImage(iconPath as string));
            yield return StartCoroutine(renameTemp(iconPath as string));

            yield return StartCoroutine(downloadImage(imagePath as string));
            yield return StartCoroutine(renameTemp(imagePath as string));
        }

        Debug.Log("[NewsFeed] Finished downloading all files.");

        // Written only after every image step, so an interrupted run keeps the old manifest and
        // the next run compares against it again.
        File.WriteAllText(localManifestPath, manifestText);

        Debug.Log("[NewsFeed] Finished updating all files.");

        // Reached only on success; the earlier error exits leave the host object alive.
        Destroy (gameObject);
    }

    /// <summary>
    /// Fetches only when the final name is missing and saves the PNG under the temp_ name. A failed
    /// request leaves no temp file, so the following rename does nothing.
    /// </summary>
    IEnumerator downloadImage(string path) {
        if (!IsUnderLocalPath(localPath + path) || !IsUnderLocalPath(localPath + TEMP_PREFIX + path)) {
            Debug.LogError("[NewsFeed] Invalid image path: " + path);
            yield break;
        }

        // Download additional files
        if(!File.Exists(localPath + path)){
        
            var imageWWW = new WWW(SERVER_URL + path);

            yield return imageWWW;

            if (imageWWW.error != null) {
                Debug.LogError("[NewsFeed] Failed to download image: " + path);
                yield break;
            }

            Debug.Log("[NewsFeed] Downloaded image: " + path);

            // Convert the image to a png and store in localbucket
            File.WriteAllBytes(localPath + TEMP_PREFIX + path, imageWWW.texture.EncodeToPNG());

            Debug.Log("[NewsFeed] Finished downloading: " + path);
        
            // Set only when an image was actually downloaded, not when every file already existed.
            NewsFeedDownloader.DidUpdateNews = true;

        }
        else {
            Debug.Log("[NewsFeed] Image exists: " + path);
        }
    }

    /// <summary>
    /// Copies the temp file over the real name and deletes it; with no temp file it only waits a
    /// frame.
    /// </summary>
    IEnumerator renameTemp(string path) {
        // Delete local ad if a temp is downloaded
        if (IsUnderLocalPath(localPath + path) && IsUnderLocalPath(localPath + TEMP_PREFIX + path)
            && File.Exists(localPath + TEMP_PREFIX + path)) {
            File.WriteAllBytes(localPath + path, File.ReadAllBytes(localPath + TEMP_PREFIX + path));
            File.Delete(localPath + TEMP_PREFIX + path);
        }

        yield return new WaitForEndOfFrame();
    }
}

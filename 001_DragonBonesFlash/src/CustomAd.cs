/*
 * Shows a rotating ad whose images and manifest are fetched from serverURL into the persistent
 * data folder. OnEnable seeds a bundled manifest if none is stored and starts one shared download
 * coroutine hosted on a separate persistent object. It then applies the showInterval check and
 * picks the ad after the last shown one. LoadSprite waits for the _downloaderFinished flag, which
 * the download coroutine clears and sets, then loads the stored images into the CustomAdButton and
 * records the shown ad in PlayerPrefs. Downloads go to a temp_ file first and are copied over the
 * real name by renameTemp.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class CustomAd : MonoBehaviour
{
    public static readonly string JSON_FILENAME = "addata.json";
    public static readonly string LASTSHOWN_KEY = "lastshown";
    public static readonly string LASTSHOWN_FILE = "lastshownfile";
    public static readonly string BTN_KEY = "xicon";
    public static readonly string BTNOFFSET_KEY = "xiconoffset";
    public static readonly string TEMP_PREFIX = "temp_";

    /// <summary>
    /// Static, so every CustomAd instance shares one downloader; while it is non-null
    /// StartDownloader does nothing. A destroyed object compares equal to null in Unity, so once
    /// the download coroutine destroys it a later call can start a new download.
    /// </summary>
    public static GameObject _customAdDownloader;

    public string serverURL;
    public float showInterval;
    public GameObject parentObject;

    public CustomAdButton button;
    public Image buttonImage;

    public bool WillDisplayAd;
    
    /// <summary>
    /// Cleared while a download runs and set on every exit of DownloadAndUpdateFiles; LoadSprite
    /// polls it so images are not read while they may be replaced.
    /// </summary>
    private bool _downloaderFinished;

    private string jsonFilenameIndex{ 
        get {
            return "afilename";
        }}
    private string jsonLinkIndex{ 
        get {
            return "alink";
        }}    

    private string localPath {
        get {
            return Application.persistentDataPath + "/";
        }
    }

    private string localManifestPath {
        get {
            return Application.persistentDataPath + "/" + JSON_FILENAME;
        }
    }

    /// <summary>
    /// Resolves both paths fully and accepts the file only if it lies inside the persistent folder;
    /// the separator appended to the base keeps a sibling folder with the same prefix from
    /// matching. For example a manifest name of "../x.png" resolves outside and gives false, as
    /// does any exception while resolving.
    /// </summary>
    private bool IsUnderLocalPath(string filePath) {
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

    /// <summary>
    /// The coroutine runs on the CustomAdDownloader component of an object kept across scene loads,
    /// so it keeps running when this ad object deactivates itself in OnEnable, which would stop its
    /// own coroutines.
    /// </summary>
    public void StartDownloader(){
        if (_customAdDownloader != null)
            return;

        _downloaderFinished = false;

        _customAdDownloader = new GameObject("CustomAdDownloader");
        DontDestroyOnLoad(_customAdDownloader);

        var downloaderScript = _customAdDownloader.AddComponent<CustomAdDownloader>();
        downloaderScript.StartCoroutine(DownloadAndUpdateFiles());
    }
    
    /// <summary>
    /// Writing the server manifest only after every image step means an interrupted run keeps the
    /// old text, so the next run sees a difference and downloads again.
    /// </summary>
    IEnumerator DownloadAndUpdateFiles () {

        yield return null;

        var www = new WWW(serverURL + JSON_FILENAME);

        yield return www;

        if (www.error != null) {
            Debug.LogError("[CustomAd] Failed to download manifest: " + www.error);
            _downloaderFinished = true;
            yield break;
        }

        // Check if local manifest is present
        if(!File.Exists(localManifestPath)){
            // Copy local manfiest to path
            InitFiles(localManifestPath);
        }

        yield return new WaitForEndOfFrame();

        var downloader = _customAdDownloader.GetComponent<CustomAdDownloader>();

    
        string manifestText = www.text;
        string oldManifestText = File.ReadAllText(localManifestPath);

        Debug.Log("[CustomAd] Server Manifest: " + manifestText);

        // Old files are deleted because downloadImage skips any name that already exists; without
        // this, a changed image that kept its file name would never be fetched again.
        if (manifestText == oldManifestText) {
            Debug.Log("[CustomAd] Manifests are identical");
        }
        else {
             // Remove old ads
            var jsonOldManifest = Json.Deserialize(oldManifestText) as List<object>;
            for (int i = 0; i < jsonOldManifest.Count; i++) {
                var oldManifestNode = jsonOldManifest[i] as Dictionary<string, object>;

                var oldFile = localPath + oldManifestNode[jsonFilenameIndex];
                if (IsUnderLocalPath(oldFile))
                    File.Delete(oldFile);
                var oldIcon = localPath + oldManifestNode[BTN_KEY];
                if (IsUnderLocalPath(oldIcon))
                    File.Delete(oldIcon);
            }
        }

        _downloaderFinished = false;
        var jsonImages = Json.Deserialize(manifestText) as List<object>;
        if (jsonImages == null) {
            Debug.LogError("[CustomAd] Manifest is not a list: " + manifestText);
            _downloaderFinished = true;
            yield break;
        }

        for (int i = 0; i < jsonImages.Count; i++) {
            var node = jsonImages[i] as Dictionary<string, object>;
            
            yield return downloader.StartCoroutine(downloadImage(node[jsonFilenameIndex] as string));
            yield return downloader.StartCoroutine(renameTemp(node[jsonFilenameIndex] as string));

            yield return downloader.StartCoroutine(downloadImage(node[BTN_KEY] as string));
            yield return downloader.StartCoroutine(renameTemp(node[BTN_KEY] as string));
        }
        

        Debug.Log("[CustomAd] Finished downloading all files.");

        File.WriteAllText(localManifestPath, manifestText);

        Debug.Log("[CustomAd] Finished updating all files.");

        _downloaderFinished = true;

        Destroy (_customAdDownloader);
    }

    /// <summary>
    /// Fetches only when no file of that name exists, re-encodes it as PNG through a Texture and
    /// saves it under the temp_ name. A failed request logs and leaves no temp file, so the
    /// following renameTemp does nothing.
    /// </summary>
    IEnumerator downloadImage(string path) {
        if (!IsUnderLocalPath(localPath + path) || !IsUnderLocalPath(localPath + TEMP_PREFIX + path)) {
            Debug.LogError("[CustomAd] Invalid image path: " + path);
            yield break;
        }

        // Download additional files
        if(!File.Exists(localPath + path)){
        
            var imageWWW = new WWW(serverURL + path);

            yield return imageWWW;

            if (imageWWW.error != null) {
                Debug.LogError("[CustomAd] Failed to download image: " + path);
                yield break;
            }

            Debug.Log("[CustomAd] Downloaded image: " + path);

            // Convert the image to a png and store in localbucket
            File.WriteAllBytes(localPath + TEMP_PREFIX + path, imageWWW.texture.EncodeToPNG());
        }
        else {
            Debug.Log("[CustomAd] Image Exists: " + path);
        }
    }

    /// <summary>
    /// The real file is overwritten only after a full download has been written to the temp file;
    /// without a temp file this just waits a frame.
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

    /// <summary>
    /// _downloaderFinished is set true before StartDownloader, so when a downloader from an earlier
    /// enable still exists the call returns without clearing it and LoadSprite does not wait.
    /// </summary>
    void OnEnable() {
        WillDisplayAd = false;

        var manifestPath = localManifestPath;

        if(!File.Exists(manifestPath)){
            // Copy local manfiest to path
            InitFiles(manifestPath);
        }

        _downloaderFinished = true;

        StartDownloader();

        // Ad display frequency check
        string lastShownStr = PlayerPrefs.GetString(CustomAd.LASTSHOWN_KEY, System.DateTime.MinValue.ToString());
        string lastShownFile = PlayerPrefs.GetString(CustomAd.LASTSHOWN_FILE);

        float minutesSinceLastShow = (float)(System.DateTime.Now - System.DateTime.Parse(lastShownStr)).TotalMinutes;

        if (minutesSinceLastShow < showInterval) {
            // Hide ad
            gameObject.SetActive(false);

            return;
        }

        // Select ad!
        var manifest = Json.Deserialize(File.ReadAllText(manifestPath)) as List<object>;
        if(manifest.Count == 0){
            gameObject.SetActive(false);
            return;
        }

        var nextAd = manifest[0] as Dictionary<string, object>;

        // The ad after the one matching LASTSHOWN_FILE is chosen, wrapping at the end; with no
        // match the first stays. For files a, b, c with c shown last, i is 2 and (2 + 1) % 3
        // selects a.
        for(int i = 0; i < manifest.Count; i++){
            var node = manifest[i] as Dictionary<string, object>;

            object retrievedObj = null;
            node.TryGetValue(jsonFilenameIndex, out retrievedObj);

            if(retrievedObj as string == lastShownFile){
                nextAd = manifest[(i + 1) % manifest.Count] as Dictionary<string, object>;
                break;
            }
        }

        var link = nextAd[jsonLinkIndex] as string;

        // Calculate offset
        List<object> offset = nextAd[CustomAd.BTNOFFSET_KEY] as List<object>;
        float xOffset, yOffset;
        if(!float.TryParse(offset[0] as string, out xOffset))
            return;

        if(!float.TryParse(offset[1] as string, out yOffset))
            return;

        Vector2 offsetVec = new Vector2(xOffset, yOffset);
            
                
        
        Debug.Log ("[CustomAd] Android - Setting link: " + link);
        StartCoroutine(LoadSprite(nextAd[jsonFilenameIndex] as string, nextAd[BTN_KEY] as string, offsetVec, link));

        WillDisplayAd = true;    
    }

    /// <summary>
    /// Either image failing to load deactivates the ad before PlayerPrefs is written, so a failed
    /// show neither restarts the interval nor advances the rotation.
    /// </summary>
    IEnumerator LoadSprite(string fileToShow, string iconToShow, Vector2 iconOffset, string link){
        // Hide ad if not ready
        parentObject.SetActive(false);

        while(!_downloaderFinished)
            yield return new WaitForEndOfFrame();

        var root = "file:///"+Application.persistentDataPath + "/";
        var srcPath = root + fileToShow;
        var srcXPath = root + iconToShow;

        var www = new WWW(srcPath);
        yield return www;

        if(www.error != null){
            Debug.LogError("[CustomAd] Error loading sprite image: " + srcPath + "\n" + www.error);
            gameObject.SetActive(false);
            yield break;
        }

        var texture = www.texture;
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f );

        var iconWWW = new WWW(srcXPath);
        yield return iconWWW;

        if(iconWWW.error != null){
            Debug.LogError("[CustomAd] Error loading x sprite image: " + srcXPath + "\n" + iconWWW.error);
            gameObject.SetActive(false);
            yield break;
        }
        texture = iconWWW.texture;
        var sprite_close = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * .5f );


        // Load textures into link button
        button.SetAd(sprite, sprite_close, iconOffset, link);


        // Save ad display variables
        PlayerPrefs.SetString(CustomAd.LASTSHOWN_FILE, fileToShow);
        PlayerPrefs.SetString(CustomAd.LASTSHOWN_KEY, System.DateTime.Now.ToString());
        PlayerPrefs.Save();


        parentObject.SetActive(true);
    }

    /// <summary>
    /// For each manifest entry, the Resources sprite is looked up by the file name without its
    /// extension and its texture is saved as PNG under the full name, so "ad1.png" is loaded as
    /// "ad1" and written as ad1.png. Only the filename entries are copied here.
    /// </summary>
    void InitFiles(string path){

        var defaultManifest = Resources.Load<TextAsset>("IndigoAds/addata").text;

        File.WriteAllText(path, defaultManifest);

        var jsonImages = Json.Deserialize(defaultManifest) as List<object>;

        for (int i = 0; i < jsonImages.Count; i++) {
            var node = jsonImages[i] as Dictionary<string, object>;
            
            var fullPath = node[jsonFilenameIndex] as string;
            var path2Strip = fullPath.Remove(fullPath.LastIndexOf('.'));

            var spriteAsset = Resources.Load<Sprite>("IndigoAds/"+path2Strip).texture;

            File.WriteAllBytes(Application.persistentDataPath + "/" + fullPath, spriteAsset.EncodeToPNG());
        }
    }

    /// <summary>
    /// Reads two hex characters per channel with alpha fixed at 255; "FF8000" gives (255, 128, 0,
    /// 255).
    /// </summary>
    Color HexToColor(string hex){
        Debug.Log ("Hex: " + hex);
        byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r,g,b, 255);
    }

}

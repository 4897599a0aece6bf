/*
 * Builds the news feed UI from the news manifest already on disk, using the paths and keys from
 * NewsFeedDownloadRoutine. The Viewport/Content container is hidden while one NewsFeedItem per
 * entry gets its message, link, icon and image. It is shown again after CarouselFilmLayer draws
 * the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class NewsFeedLoader : MonoBehaviour
{
    void Start(){
        Debug.Log("NewsFeedLoader Start");
        StartCoroutine(loadNews());
    }

    IEnumerator loadNews() {
        // Hide feed
        var feed = gameObject.transform.Find("Viewport/Content").gameObject;
        feed.SetActive(false);

        yield return new WaitForEndOfFrame();

        // Links is moved out while items are added and put back at the end; SetParent places a
        // child last among its siblings, so Links ends up after every new item.
        var links = feed.transform.Find("Links").gameObject;
        links.transform.SetParent(feed.transform.parent);

        // A missing or unreadable manifest, or text that is not a JSON list, leaves this list
        // empty and the feed is shown without items.
        var manifestNodes = new List<object>();
        try {
            Debug.Log ("[NewsFeed] local Manifest: " + File.ReadAllText(NewsFeedDownloadRoutine.localManifestPath));
            manifestNodes = Json.Deserialize( File.ReadAllText(NewsFeedDownloadRoutine.localManifestPath) ) as List<object> ?? manifestNodes;
        }
        catch(Exception){
        }

        for(int i = 0; i < manifestNodes.Count; i++){
            var manifestNode = manifestNodes[i] as Dictionary<string, object>;

            var icon = manifestNode[NewsFeedDownloadRoutine.JSON_ICON];
            var img = manifestNode[NewsFeedDownloadRoutine.JSON_IMG];
            var message = manifestNode[NewsFeedDownloadRoutine.JSON_MSG];
            var link = manifestNode[NewsFeedDownloadRoutine.JSON_LINK];

            GameObject newNode = null;
            // Exceptions while building an item are swallowed; its sprites are still loaded if the
            // instance itself was created.
            try {
                newNode = (GameObject)Instantiate(AssetManager.Instance.Load("NewsFeed/NewsFeedItem"), Vector3.zero, new Quaternion(), feed.transform);
                newNode.SetScale(1, 1, 1);
                newNode.transform.localPosition = Vector3.zero;
                newNode.transform.Find("Text").GetComponent<Text>().text = message as string;
                newNode.transform.Find("Button").GetComponent<CustomAdButton>().link = link as string;

                // Items with a non-empty message get the Mask area resized and moved to fixed
                // values.
                if(newNode.transform.Find("Text").GetComponent<Text>().text.Length > 0){
                    var textRT = newNode.transform.Find("Mask").GetComponent<RectTransform>();
                    textRT.sizeDelta = new Vector2(480, 360);
                    textRT.anchoredPosition = new Vector2(35, -60);
                    textRT = null;
                }
            }
            catch(Exception){
            }

            if(newNode != null){
                // Each sprite load finishes before the next starts; a failed load logs and leaves
                // that Image unchanged.
                yield return StartCoroutine(loadSprite(icon as string, newNode, "Icon"));
                yield return StartCoroutine(loadSprite(img as string, newNode, "Mask/Image"));
            }

            icon = img = message = link = null;
            newNode = null;
        }

        yield return new WaitForSeconds(0.032f);

        links.transform.SetParent(feed.transform);
        links.SetScale(1,1,1);

        gameObject.GetComponent<CarouselFilmLayer>().DrawItems();
        feed.SetActive(true);
    }


    /// <summary>
    /// Loads the file through a file URL and puts a center-pivoted sprite of it on the Image at the
    /// given child path of the item.
    /// </summary>
    IEnumerator loadSprite(string path, GameObject feedItem, string ui){
        var rootPath = "file:///"+Application.persistentDataPath + "/";
        var filePath = rootPath + path;

        var www = new WWW(filePath);
        yield return www;

        if(www.error != null){
            Debug.LogError("[NewsFeed] Error loading sprite image: " + filePath + "\n" + www.error);
            yield break;
        }

        var t = www.texture;
        var sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * .5f );

        feedItem.transform.Find(ui).GetComponent<Image>().sprite = sprite;
    }
}

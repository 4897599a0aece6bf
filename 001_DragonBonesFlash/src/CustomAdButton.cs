/*
 * Shows one ad: SetAd places the ad and close sprites and positions the close icon, and a click
 * opens the stored link.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Button))]
public class CustomAdButton : MonoBehaviour
{
    public Image targetImage;
    public Image xImage;
    public string link;

    void Start(){
        GetComponent<Button> ().onClick.AddListener (OnClick);
    }

    public void SetAd(Sprite adSprite, Sprite xSprite, Vector2 xOffset, string link){
        this.link = link;
        targetImage.sprite = adSprite;
        xImage.sprite = xSprite;

        var rTransform = xImage.rectTransform;

        var imageSize = rTransform.sizeDelta;
        // The offset is in multiples of the close image's own size: (0.5, -1) on a 40 by 40 image
        // gives (20, -40).
        rTransform.anchoredPosition = new Vector2(xOffset.x * imageSize.x, xOffset.y * imageSize.y);
    }

    void OnClick(){
        Application.OpenURL(link);
    }
}

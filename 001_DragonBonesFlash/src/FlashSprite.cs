/*
 * Blinks a GameObject by turning its visibility on and off on a frame count: FrameActive frames
 * shown, then FrameInvis frames hidden. The defaults give a 12-frame cycle. When Duration is above
 * -1, the blinking stops after that many seconds, the object is left visible and the component
 * destroys itself.
 */
using UnityEngine;

public class FlashSprite : MonoBehaviour {

	public int FrameActive = 6;
	public int FrameInvis = 6;
	public float Duration =-1; //this refers to auto-destroy
	private float curTime=0;
	private int curFrame=0;
	private bool isVisible;
	// Use this for initialization
	void Start () {
		isVisible=true;
	}
	
	// Update is called once per frame
	void Update () {
		curFrame++;
		if(isVisible){
			if(curFrame==FrameActive){
				curFrame=0;
				isVisible=false;
				GOMacros.SetVisible(this.gameObject, false);
			}
		} else {
			if(curFrame==FrameInvis){
				curFrame=0;
				isVisible=true;
				GOMacros.SetVisible(this.gameObject, true);
			}
		}

		if(Duration>-1){
			curTime+=Time.deltaTime;
			if(curTime>=Duration){
				GOMacros.SetVisible(this.gameObject, true);
				Destroy(this);
			}
		}

	}

	/// <summary>
	/// Restarts the timer, so calling it again extends the blinking instead of adding to it.
	/// </summary>
	public void SetDuration(float duration){
		curTime=0;
		Duration=duration;
	}
}

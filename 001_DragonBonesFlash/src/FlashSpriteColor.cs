/*
 * Cycles a GameObject's colour on a frame count. After FrameActive frames it shows
 * FrameColorActive, after FrameInvis more frames FrameColorInvis, and after FrameNone more frames
 * plain white, then it repeats. A Duration above -1 ends the cycle after that many seconds,
 * leaving the object visible and white before the component destroys itself.
 */
using UnityEngine;

public class FlashSpriteColor : MonoBehaviour {
	/// <summary>
	/// 0 waits to show the active colour, 1 waits to show the second colour, and 2 waits to return
	/// to white.
	/// </summary>
	int state;
	public int FrameActive = 9;
	public int FrameInvis = 9;
	public int FrameNone = 9;
	public Color FrameColorActive = new Color(1,0.5f,0.25f);
	public Color FrameColorInvis = new Color(0.5f,1,1);
	public float Duration =-1; //this refers to auto-destroy
	private float curTime=0;
	private int curFrame=0;
	// Use this for initialization
	void Start () {
		state=0;
	}
	
	// Update is called once per frame
	void Update () {
		curFrame++;
		if(state==0){
			if(curFrame==FrameActive){
				curFrame=0;
				state=1;
				// Channels in the 0-1 range are scaled to 0-255 and truncated, so 0.5 becomes 127.
				GOMacros.SetColor(this.gameObject,(int)(FrameColorActive.r*255), (int)(FrameColorActive.g*255),(int)(FrameColorActive.b*255),(int)(FrameColorActive.a*255));
			}
		} else if (state==1){
			if(curFrame==FrameInvis){
				curFrame=0;
				state=2;
				GOMacros.SetColor(this.gameObject,(int)(FrameColorInvis.r*255), (int)(FrameColorInvis.g*255),(int)(FrameColorInvis.b*255),(int)(FrameColorInvis.a*255));
			}
		} else if (state==2){
			if(curFrame==FrameNone){
				curFrame=0;
				state=0;
				GOMacros.SetColor(this.gameObject,255, 255,255,255);
			}
		}
			
		
		if(Duration>-1){
			curTime+=Time.deltaTime;
			if(curTime>=Duration){
				GOMacros.SetVisible(this.gameObject, true);
				GOMacros.SetColor(this.gameObject,255, 255,255,255);
				Destroy(this);
			}
		}
		
	}
	
	public void SetDuration(float duration){
		curTime=0;
		Duration=duration;
	}
}

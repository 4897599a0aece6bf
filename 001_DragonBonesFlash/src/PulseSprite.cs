/*
 * Makes an object pulse in scale: Update counts frames and, after FrameActive frames, tweens up to
 * ScaleGrow over FrameDeactive frames' worth of time at 0.016s per frame, then after FrameDeactive
 * frames tweens back to ScaleBase. A Duration above -1, set through SetDuration, stops the pulse
 * after that many seconds, restores ScaleBase and removes the component.
 */
using UnityEngine;

public class PulseSprite : MonoBehaviour {

	public int FrameActive = 15;
	public int FrameDeactive = 24;
	public float Duration = -1;

	bool isGrow;
	float curTime = 0f;
	int curFrame = 0;
	public Vector3 ScaleBase = new Vector3(1, 1,1);
	public Vector3 ScaleGrow =  new Vector3(1.25f, 1.25f,1.25f);
	

	// Use this for initialization
	void Start () {
		isGrow = true;
	}
	
	// Update is called once per frame
	void Update () {
		curFrame++;

		if (isGrow)
		{
			if (curFrame == FrameActive)
			{
				curFrame = 0;
				isGrow = false;
				LeanTween.scale(gameObject, ScaleGrow, FrameDeactive*0.016f);
			}
		}
		else
		{
			if (curFrame == FrameDeactive)
			{
				curFrame = 0;
				isGrow = true;
				LeanTween.scale(gameObject, ScaleBase, FrameActive*0.016f);
			}
		}

		if (Duration > -1)
		{
			curTime +=  Time.deltaTime;
			if (curTime >= Duration)
			{
				LeanTween.cancel(gameObject);
				GOMacros.SetScale(gameObject, ScaleBase.x, ScaleBase.y, ScaleBase.z);
				Destroy(this);
			}
		}
	}

	public void SetDuration(float duration)
	{
		curTime = 0;
		Duration = duration;
	}
}

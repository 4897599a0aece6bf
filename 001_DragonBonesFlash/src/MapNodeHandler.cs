/*
 * Manages a node on a linked map path and the dotted trail toward NextNode. Start loads the on and
 * off glow sprites, which AnimateDots, VisitedDots and StopDots then assign to the children of
 * NextDots, so those calls rely on Start having run. createDots instead builds pulsing dots along
 * a straight line to NextNode. The Bezier helpers evaluate linear, quadratic and cubic curves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapNodeHandler : MonoBehaviour
{
	public MapNodeHandler PrevNode;
	public MapNodeHandler NextNode;

	public GameObject NextDots;
	private Sprite _inactiveDot;
	private Sprite _activeDot;

	void Start()
	{
		_inactiveDot = Resources.Load<Sprite> ("UI/Map/asset_tube_glow_off");
		_activeDot = Resources.Load<Sprite> ("UI/Map/asset_tube_glow_on");
	}

	void Update()
	{
	}

	void createDots()
	{
		GameObject selfObj = gameObject;
		GameObject nextObj = NextNode.gameObject;

		Vector2 selfPos = selfObj.GetComponent<RectTransform> ().anchoredPosition;
		Vector2 nextPos = nextObj.GetComponent<RectTransform> ().anchoredPosition;

		float dist = Mathf.Sqrt (Mathf.Pow (selfPos.y - nextPos.y, 2f) + Mathf.Pow (selfPos.x - nextPos.x, 2f ));
		// The count is about one dot per 90 units plus one. A distance of 200 gives ceil(2.22) + 1
		// = 4 dots at t = 0, 0.25, 0.5 and 0.75, so no dot lands on NextNode itself.
		int amount = (int)Mathf.Ceil (dist / 90f) + 1;

		Vector2 lastPos = selfPos;

		for (int i = 0; i < amount; i++) {
			float ti = (1f/amount)*i;
			GameObject dot = (GameObject)Instantiate (Resources.Load ("UI/MapNodeDot"), Vector3.zero, new Quaternion());
			RectTransform rect = dot.GetComponent<RectTransform> ();
			rect.SetParent (gameObject.transform.parent);
			rect.localScale = new Vector3 (1f, 1f, 1f);
			Vector2 bezPos = getBezierLine(ti, selfPos, nextPos);
			rect.anchoredPosition = bezPos;

			// Each dot faces along the segment from the previous dot. The first dot has no offset,
			// so atan2(0, 0) gives 0 degrees.
			float rot = Mathf.Atan2 (bezPos.y - lastPos.y, bezPos.x - lastPos.x) * Mathf.Rad2Deg;
			rect.localEulerAngles = new Vector3 (0f, 0f, rot);

			lastPos = bezPos;

			Action up = () => {};
			Action down = () => {};

			up = () => {
				// The 0.2*i delay applies on every grow step, so later dots both start later and
				// pulse with a longer period.
				LeanTween.scale (rect, new Vector3(2f, 2f, 2f), 0.3f).setDelay(0.2f*i).setOnComplete(down);
			};

			down = () => {
				LeanTween.scale (rect, new Vector3(1f, 1f, 1f), 0.3f).setOnComplete(up);
			};

			up ();
		}

		// Moving the node to the last sibling draws it above the dots added under the same parent.
		gameObject.transform.SetAsLastSibling ();
	}

	Vector2 getBezierLine(float t, Vector2 p0, Vector2 p1)
	{
		// This is linear interpolation: t = 0 gives p0, t = 1 gives p1 and t = 0.5 gives the
		// midpoint.
		float u = 1 - t;

		Vector2 p = u * p0;
		p += t * p1;

		return p;
	}

	Vector2 getBezierQuad(float t, Vector2 p0, Vector2 p1, Vector2 p2)
	{
		// This is the Bernstein form of a quadratic Bezier, with weights u², 2ut and t².
		float u = 1 - t;
		float uu = u * u;
		float tt = t * t;

		Vector2 p = uu * p0;
		p += 2 * u * t * p1;
		p += tt * p2;

		return p;
	}

	Vector2 getBezierCube(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		// This is the Bernstein form of a cubic Bezier, with weights u³, 3u²t, 3ut² and t³.
		float u = 1 - t;
		float uu = u * u;
		float uuu = uu * u;
		float tt = t * t;
		float ttt = tt * t;

		Vector2 p = uuu * p0;
		p += 3 * uu * t * p1;
		p += 3 * u * tt * p2;
		p += ttt * p3;

		return p;
	}

	public void AnimateDots()
	{
		Transform[] dots = NextDots.GetComponentsInChildren<Transform> ();

		for (int i = 0; i < dots.Length; i++) {

			// The array includes NextDots itself first, which is skipped, so the first dot gets a
			// Delay of 1 s and each later dot 1 s more.
			if (dots [i].gameObject != NextDots) {
				MapDotHandler mdh = dots [i].gameObject.AddComponent<MapDotHandler> ();
				mdh.ActiveDot = _activeDot;
				mdh.InactiveDot = _inactiveDot;
				mdh.Delay = i * 1f;
			}
		}
	}

	public void VisitedDots()
	{
		if (NextDots == null)
			return;

		Transform[] dots = NextDots.GetComponentsInChildren<Transform> ();

		for (int i = 0; i < dots.Length; i++) {

			if (dots [i].gameObject != NextDots) {
				// Sprites alternate by array index, which gives a fixed on/off pattern instead of
				// blinking.
				if(i % 2 == 0) {
					dots [i].gameObject.GetComponent<Image> ().sprite = _activeDot;
				}
				else {
					dots [i].gameObject.GetComponent<Image> ().sprite = _inactiveDot;
				}
			}
		}
	}

	public void StopDots()
	{
		// Nodes without NextDots return here before any lookup.
		if (NextDots == null)
			return;

		Transform[] dots = NextDots.GetComponentsInChildren<Transform> ();

		for (int i = 0; i < dots.Length; i++) {

			if (dots [i].gameObject != NextDots) {
				dots [i].gameObject.GetComponent<Image> ().sprite = _inactiveDot;
			}
		}
	}
}

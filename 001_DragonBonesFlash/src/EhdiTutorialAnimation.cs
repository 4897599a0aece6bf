/*
 * Plays an endless tutorial demo in which the character walks right, left, back to center and then
 * jumps, while the matching on-screen control animates in step. IsGamePad picks which control set
 * stays visible and which animations run: pad buttons that enlarge, or a joystick knob that
 * slides. Start expects the children Ehdi, Jump, Joy/Con and Pad/Left/Right to exist.
 */
using UnityEngine;
using System.Collections;

public class EhdiTutorialAnimation : MonoBehaviour {

	public bool IsGamePad = true;

	GameObject _ehdi;
	GameObject _jumpButton;

	GameObject _joyPad;
	GameObject _joyCon;

	GameObject _gamePad;
	GameObject _left;
	GameObject _right;

	RectTransform _ehdiTransform;
	AnimatorAliens _ehdiAnim;


	// Use this for initialization
	void Start ()
	{
		_ehdi = gameObject.transform.Find("Ehdi").gameObject;
		_ehdiTransform = _ehdi.GetComponent<RectTransform>();
		_ehdiAnim = _ehdi.GetComponent<AnimatorAliens>();

		_jumpButton = gameObject.transform.Find("Jump").gameObject;

		_joyPad = gameObject.transform.Find("Joy").gameObject;
		_joyCon = _joyPad.transform.Find("Con").gameObject;

		_gamePad = gameObject.transform.Find("Pad").gameObject;
		_left = _gamePad.transform.Find("Left").gameObject;
		_right = _gamePad.transform.Find("Right").gameObject;

		if (IsGamePad)
		{
			_joyPad.SetActive(false);
		}
		else
		{
			_gamePad.SetActive(false);
		}

		StartCoroutine(loopAnimation());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator loopAnimation()
	{
		// The home position is read after a 0.02 s wait, and every move below is relative to it.
		yield return new WaitForSeconds(0.02f);

		Vector3 startPos = _ehdiTransform.anchoredPosition3D;

		while (gameObject != null)
		{
			_ehdiAnim.SprRenderer.flipX = false;
			_ehdiAnim.DBSprite.PlayAnimationLoop("walk");
			animWalk(true);
			// Each wait is 0.1 s longer than its tween so a move finishes before the next starts.
			// The leftward leg covers 300 units in 1.4 s, the same speed as 150 units in 0.7 s.
			LeanTween.move(_ehdiTransform, startPos + new Vector3(150, 0, 0), 0.7f);
			yield return new WaitForSeconds(0.8f);

			_ehdiAnim.SprRenderer.flipX = true;
			_ehdiAnim.DBSprite.PlayAnimationLoop("walk");
			animWalk(false);
			LeanTween.move(_ehdiTransform, startPos + new Vector3(-150, 0, 0), 1.4f);
			yield return new WaitForSeconds(1.5f);

			_ehdiAnim.SprRenderer.flipX = false;
			_ehdiAnim.DBSprite.PlayAnimationLoop("walk");
			animWalk(true);
			LeanTween.move(_ehdiTransform, startPos + new Vector3(0, 0, 0), 0.7f);
			yield return new WaitForSeconds(0.8f);

			_ehdiAnim.DBSprite.StopAnimation();
			_ehdiAnim.DBSprite.PlayAnimation("jump");
			animJump();
			// Rises 80 units in 0.3 s, falls back in 0.25 s, then pauses before the cycle repeats.
			LeanTween.move(_ehdiTransform, startPos + new Vector3(0, 80, 0), 0.3f);
			yield return new WaitForSeconds(0.4f);

			LeanTween.move(_ehdiTransform, startPos + new Vector3(0, 0, 0), 0.25f);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Pulses the jump button to 1.5x and back, with the shrink delayed 0.2 s until the grow ends,
	/// and returns the direction controls to rest.
	/// </summary>
	void animJump()
	{
		LeanTween.scale(_jumpButton.GetComponent<RectTransform>(), new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
		LeanTween.scale(_jumpButton.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.2f).setDelay(0.2f);

		if (IsGamePad)
		{
			LeanTween.scale(_right.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.1f);
			LeanTween.scale(_left.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.1f);
		}
		else
		{
			LeanTween.move(_joyCon.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.1f);
		}
	}

	/// <summary>
	/// Enlarges the pressed direction button and restores the other, or slides the joystick knob 50
	/// units toward the direction of travel.
	/// </summary>
	void animWalk(bool right)
	{
		if (right)
		{
			if (IsGamePad)
			{
				LeanTween.scale(_right.GetComponent<RectTransform>(), new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
				LeanTween.scale(_left.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
			}
			else
			{
				LeanTween.move(_joyCon.GetComponent<RectTransform>(), new Vector3(50, 0, 0), 0.2f);
			}
		}
		else
		{
			if (IsGamePad)
			{
				LeanTween.scale(_left.GetComponent<RectTransform>(), new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
				LeanTween.scale(_right.GetComponent<RectTransform>(), new Vector3(1.0f, 1.0f, 1.0f), 0.2f);
			}
			else
			{
				LeanTween.move(_joyCon.GetComponent<RectTransform>(), new Vector3(-50, 0, 0), 0.2f);
			}
		}
	}
}

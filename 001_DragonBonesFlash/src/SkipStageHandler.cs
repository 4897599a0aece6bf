using UnityEngine;

// DESC: The popup offering to skip ahead; OnPopUp opens it, and its buttons choose how many
// levels the next endless game skips
public class SkipStageHandler : MonoBehaviour
{
	public void OnPopUp()
	{
		gameObject.SetActive(true);
	}

	public void OnSkip(int levels)
	{
		GameManager.Instance.SkippedLevels = levels;
		gameObject.SetActive(false);
	}
}

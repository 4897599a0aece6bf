using UnityEngine;

// DESC: The popup offering to skip ahead; OnPopUp opens it
public class SkipStageHandler : MonoBehaviour
{
	public void OnPopUp()
	{
		gameObject.SetActive(true);
	}
}

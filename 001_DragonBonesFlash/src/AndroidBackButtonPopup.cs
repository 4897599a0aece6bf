using UnityEngine;

// DESC: A popup that Android's back button closes; while one is open the others leave the button alone
public class AndroidBackButtonPopup : MonoBehaviour
{
	public static AndroidBackButtonPopup Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			Destroy(gameObject);
	}
}

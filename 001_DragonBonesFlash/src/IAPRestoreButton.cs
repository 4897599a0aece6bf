using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IAPRestoreButton : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
        gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}

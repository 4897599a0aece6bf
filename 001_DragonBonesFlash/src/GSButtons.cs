/*
 * Two button components whose public methods forward taps to GamesServicesManager: one signs in,
 * the other opens the native achievements screen.
 */
using UnityEngine;

public class SignInButtonHandler : MonoBehaviour 
{
	void Awake()
	{

	}

	public void DoSignIn()
	{
		GamesServicesManager.Instance.DynamicSignIn();
	}
}

public class NativeAchievementsButtonHandler : MonoBehaviour
{
	void Awake()
	{
		
	}
	
	public void DoOpenNativeAchievements()
	{
		GamesServicesManager.Instance.OpenNativeAchievements();
	}
}

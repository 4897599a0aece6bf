using UnityEngine;

// DESC: A sound that a movie popup plays when its clip reaches the given frame
[System.Serializable]
public class MovieSounds
{
	public uint Frame = 1;
	public AudioClip Sound;
}

using UnityEngine;

public class MovieSounds
{
}

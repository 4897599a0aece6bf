using UnityEngine;

public enum GameMode
{
}

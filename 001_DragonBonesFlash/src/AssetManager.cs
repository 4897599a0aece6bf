using UnityEngine;

public class AssetManager
{
}

using UnityEngine;

// DESC: A behaviour that loads its assets ahead of the game (see PreloadInterface and PreloadManager)
public interface IPreloadable
{
	void PreloadAssets();
}

namespace SpriteAssets
{
}

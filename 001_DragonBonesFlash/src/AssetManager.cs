/*
 * Loads typed assets from Resources through one generic method that caches by type and path.
 * Sprite atlases are loaded with LoadAll and cached separately by path alone.
 */
using UnityEngine;
using System.Collections.Generic;

// DESC: Loads the game's assets from Resources and keeps each one it loaded for the next call
public class AssetManager
{
	private static AssetManager _instance;

	public static AssetManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new AssetManager();
			return _instance;
		}
	}

	private Dictionary<string, Object> _cache = new Dictionary<string, Object>();
	private Dictionary<string, Sprite[]> _atlases = new Dictionary<string, Sprite[]>();

	private T load<T>(string path) where T : Object
	{
		// The type name is part of the key, so "Sprite:UI/a" and "Texture2D:UI/a" are cached as
		// separate entries.
		string key = typeof(T).Name + ":" + path;
		Object asset;
		// A cached asset that Unity has destroyed compares equal to null, so it is loaded again.
		if (!_cache.TryGetValue(key, out asset) || asset == null)
		{
			asset = Resources.Load<T>(path);
			// A failed load is not cached, so every later call for that path retries and logs
			// again.
			if (asset == null)
				Trace.Log("[AssetManager] Missing asset: " + path);
			else
				_cache[key] = asset;
		}
		return asset as T;
	}

	public Object Load(string path)
	{
		return load<Object>(path);
	}

	public Sprite LoadSprite(string path)
	{
		return load<Sprite>(path);
	}

	public Texture2D LoadTexture(string path)
	{
		return load<Texture2D>(path);
	}

	public Material LoadMaterial(string path)
	{
		return load<Material>(path);
	}

	public RuntimeAnimatorController LoadRuntimeAnimatorController(string path)
	{
		return load<RuntimeAnimatorController>(path);
	}

	public Sprite[] LoadSpriteAtlas(string path)
	{
		Sprite[] atlas;
		// LoadAll returns an empty array when nothing matches, and that empty array is cached as
		// well.
		if (!_atlases.TryGetValue(path, out atlas))
		{
			atlas = Resources.LoadAll<Sprite>(path);
			_atlases[path] = atlas;
		}
		return atlas;
	}
}

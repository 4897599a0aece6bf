/*
 * Builds DragonBones armatures from Resources folders and keeps each folder's parsed skeleton
 * data, so later requests for the same path reuse it. CreateArmature parses the skeleton and atlas
 * JSON once per path and registers both with the shared UnityFactory under that path. It then
 * builds an armature and adds it to the WorldClock that DragonBonesManager advances.
 * RemoveArmature only takes an armature back off that clock, and all access goes through the
 * lazily created Instance.
 */
using System.Collections.Generic;
using System.IO;
using DragonBonesFlash;
using DragonBonesFlash.Animation;
using DragonBonesFlash.Textures;
using UnityEngine;
using Com.Viperstudio.Utils;

public class DragonBonesFactory {
	private static DragonBonesFactory _instance;

	private UnityFactory _factory;

	/// <summary>
	/// Parsed skeleton data keyed by Resources path; an entry means the path is already registered
	/// with _factory.
	/// </summary>
	private Dictionary<string, DragonBonesData> _factoryData;

	public static DragonBonesFactory Instance {
		get {
			if (_instance == null) {
				_instance = new DragonBonesFactory ();

				_instance.init ();
			}
			return _instance;
		}
	}

	public void init() {
		Trace.Log ("NEW FACTORY");
		_factory = new UnityFactory ();
		_factoryData = new Dictionary<string, DragonBonesData> ();
	}

	/// <summary>
	/// Empties only this dictionary, so the next CreateArmature for a path parses and registers it
	/// again.
	/// </summary>
	public void ClearArmatureCache() {
		_factoryData.Clear ();
	}

	public Armature CreateArmature(string path) {
		DragonBonesData dbData = null;
		_factoryData.TryGetValue (path, out dbData);

		if (dbData == null)  {
			// Expects a path/skeleton text asset, a path/texture text asset and a texture loaded
			// through AssetManager from path/texture; if an asset is missing, ta is null and
			// reading its text throws.
			TextAsset ta = (TextAsset) Resources.Load (path + "/skeleton", typeof(TextAsset));
			TextReader tr = new StringReader (ta.text);
			Dictionary<string, object> skeletonData = Json.Deserialize (tr) as Dictionary<string, object>;
			DragonBonesData parsedData = ObjectDataParser.ParseSkeletonData (skeletonData);

			Texture tex = AssetManager.Instance.LoadTexture (path + "/texture");

			ta = (TextAsset) Resources.Load (path + "/texture", typeof(TextAsset));
			tr = new StringReader (ta.text);
			Dictionary<string, object> atlasData = Json.Deserialize (tr) as Dictionary<string, object>;
			TextureAtlasData atlas = AtlasDataParser.ParseAtlasData (atlasData);

			TextureAtlas textureAtlas = new TextureAtlas (tex, atlas);

			_factory.addDragonBonesData (parsedData, path);
			_factory.addTextureAtlas (textureAtlas, path);

			dbData = parsedData;
			_factoryData [path] = parsedData;
		}

		// Always builds the first armature in the data. advanceTime(0) poses it before it is first
		// drawn.
		Armature armature = _factory.buildArmature(dbData.armatureDataList [0].name, path);
		armature.advanceTime (0);
		WorldClock.clock.add (armature);

		return armature;
	}

	public void RemoveArmature(string path, Armature armature) {
		WorldClock.clock.remove (armature);
	}
}

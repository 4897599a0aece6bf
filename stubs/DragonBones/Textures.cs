/*
 * Stand-in for the DragonBones runtime: texture atlases. ParseAtlasData reads a DragonBones atlas
 * JSON (imagePath, its size and the SubTexture list of named regions in pixels); TextureAtlas
 * joins that data to the loaded texture and the material that draws it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DragonBonesFlash.Textures
{
    public class TextureAtlasData
    {
        public string name;
        public string imagePath;
        public float width;
        public float height;
        public Dictionary<string, SubTextureData> subTextures = new Dictionary<string, SubTextureData>();
    }

    public class SubTextureData
    {
        public float x;
        public float y;
        public float width;
        public float height;
    }

    public static class AtlasDataParser
    {
        /// <summary>Reads the atlas; without a size in the file, the atlas spans its regions.</summary>
        public static TextureAtlasData ParseAtlasData(Dictionary<string, object> rawData)
        {
            var data = new TextureAtlasData { name = ObjectDataParser.Str(rawData, "name"), imagePath = ObjectDataParser.Str(rawData, "imagePath") };
            float width = 0f, height = 0f;
            foreach (var s in ObjectDataParser.Maps(rawData, "SubTexture"))
            {
                var sub = new SubTextureData
                {
                    x = ObjectDataParser.Num(s, "x", 0f),
                    y = ObjectDataParser.Num(s, "y", 0f),
                    width = ObjectDataParser.Num(s, "width", 0f),
                    height = ObjectDataParser.Num(s, "height", 0f)
                };
                data.subTextures[ObjectDataParser.Str(s, "name")] = sub;
                width = Mathf.Max(width, sub.x + sub.width);
                height = Mathf.Max(height, sub.y + sub.height);
            }
            data.width = ObjectDataParser.Num(rawData, "width", width);
            data.height = ObjectDataParser.Num(rawData, "height", height);
            return data;
        }
    }

    public class TextureAtlas
    {
        public TextureAtlas(Texture texture, TextureAtlasData data)
        {
            Texture = texture;
            Data = data;
            Material = new Material();
            Material.name = data.name;
        }

        public Texture Texture { get; private set; }

        public TextureAtlasData Data { get; private set; }

        public Material Material { get; private set; }
    }
}

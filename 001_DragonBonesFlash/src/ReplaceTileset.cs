/*
 * On Start, replaces the sprite with the same-named one from the current tile set's atlas; TileSet
 * 2 loads from "Atlases/Stage2Tiles" via GOMacros.loadSpritefromAtlas.
 */
using UnityEngine;

public class ReplaceTileset : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        SpriteRenderer spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
        string spriteName = spriteRenderer.sprite.name;

        string tilesAtlasName = "Atlases/Stage" + GameManager.Instance.TileSet + "Tiles";
        Debug.Log(spriteName + " " + tilesAtlasName);
        spriteRenderer.sprite = GOMacros.loadSpritefromAtlas(this, tilesAtlasName, spriteName);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}

/*
 * Extension helpers on GameObject and MonoBehaviour for transform, color, visibility, 2D geometry
 * and sprite-atlas tasks. The geometry helpers use world x and y only and measure angles
 * counterclockwise from +x. SetColor checks for a SpriteRenderer first, then any Renderer, then a
 * UI Image. flipParticleSystem reuses SetScale.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class GOMacros {

    //sets scale of object
    public static void SetScale(this GameObject o, float x, float y, float z = 1) {
        Vector3 scale = o.transform.localScale;
        scale.x = x;
        scale.y = y;
        scale.z = z;
        o.transform.localScale = scale;
    }



    //sets local eulerAngles, overriding existing values
    public static void SetLocalRotation(this GameObject o, float x, float y, float z) {
        Vector3 angles = o.transform.localEulerAngles;
        angles.x = x;
        angles.y = y;
        angles.z = z;
        o.transform.localEulerAngles = angles;
    }

    //sets color rgba of 3d objects or sprites
    public static void SetColor(this GameObject o, int r, int g, int b, int a) {
        Color current;
        if (o.GetComponent<SpriteRenderer>() != null) {
            current = o.GetComponent<SpriteRenderer>().color;
        } else if (o.GetComponent<Renderer>() != null) {
            current = o.GetComponent<Renderer>().material.color;
        } else if (o.GetComponent<Image>() != null) {
            current = o.GetComponent<Image>().color;
        }

        current.r = r / 255f;
        current.g = g / 255f;
        current.b = b / 255f;
        current.a = a / 255f;

        if (o.GetComponent<SpriteRenderer>() != null) {
            o.GetComponent<SpriteRenderer>().color = current;
        } else if (o.GetComponent<Renderer>() != null) {
            o.GetComponent<Renderer>().material.color = current;
        } else if (o.GetComponent<Image>() != null) {
            o.GetComponent<Image>().color = current;
        }
    }

    //sets all children objects that have renderers/image/text as visible or invisible
    public static void SetVisible(this GameObject o, bool visible) {
        foreach (Renderer child in o.GetComponentsInChildren<Renderer>()) {
            child.enabled = visible;
        }

        foreach (Image child in o.GetComponentsInChildren<Image>()) {
            child.enabled = visible;
        }

        foreach (Text child in o.GetComponentsInChildren<Text>()) {
            child.enabled = visible;
        }
    }

    /// <summary>
    /// Reports only the first Renderer found on o or its children, and returns false when there is
    /// none.
    /// </summary>
    public static bool IsVisible(this GameObject o) {
        if (o.GetComponentInChildren<Renderer>()) {
            return o.GetComponentInChildren<Renderer>().enabled;
        }

        return false;
    }

    public static Vector3 getLocalPos(this GameObject o) {
        return o.transform.localPosition;
    }

    public static Vector3 getGlobalPos(this GameObject o) {
        return o.transform.position;
    }

    /// <summary>
    /// Distance in the x-y plane only; z is ignored.
    /// </summary>
    public static float getDistanceTo(this GameObject a, GameObject b) {
        return Mathf.Sqrt(Mathf.Pow(b.transform.position.y - a.transform.position.y, 2) + Mathf.Pow(b.transform.position.x - a.transform.position.x, 2));
    }

    /// <summary>
    /// Returns 0 when either object is null, otherwise an angle from 0 up to 360 degrees. Example:
    /// b directly below a gives Atan2 of -90 degrees, which is shifted to 270.
    /// </summary>
    public static float getAngleTo(this GameObject a, GameObject b) {
        if ((b == null)
            || (a == null)) {
            return 0;
        }

        float rads = Mathf.Atan2(b.transform.position.y - a.transform.position.y,b.transform.position.x - a.transform.position.x);
        float degrees = (180/Mathf.PI) * rads;

        if (degrees < 0) degrees += 360;

        return degrees;
    }

    /// <summary>
    /// Draws a ray from a to b at z 0 in the Scene view for one second. The cosine and sine of the
    /// angle, multiplied by the distance, rebuild the x and y offset.
    /// </summary>
    public static void drawRayTo(this GameObject a, GameObject b, Color color) {
        float x = a.transform.position.x;    //assume target is the player. We just need to get the player's pos in 2D space
        float y = a.transform.position.y;
        float targetx = b.transform.position.x;
        float targety = b.transform.position.y;

        float angle = Mathf.Atan2(targety - y, (targetx - x));     //get target dir in world space
        float angleIndeg = (180 / Mathf.PI) * angle;             //convert world space to degrees
        float d = Mathf.Sqrt(Mathf.Pow(targety - y, 2) + Mathf.Pow(targetx - x, 2));                    //raw distance between obj and target

        Debug.DrawRay(new Vector3(x, y, 0), new Vector3(Mathf.Cos(angle) * d, Mathf.Sin(angle) * d, 0), color, 1f);
    }

    /// <summary>
    /// Builds a new name-to-sprite map on every call. Duplicate sprite names in the sheet make Add
    /// throw, and a name not in the sheet makes the lookup throw KeyNotFoundException.
    /// </summary>
    public static Sprite loadSpritefromAtlas(this MonoBehaviour m, string sheet, string name) {
        Dictionary<string, Sprite> atmap = new Dictionary<string, Sprite>();

        Sprite[] atcells = AssetManager.Instance.LoadSpriteAtlas (sheet);

		foreach (var at in atcells) {
            atmap.Add(at.name, at);
        }

        return atmap[name];
    }

    /// <summary>
    /// Get the point where two objects meet
    /// </summary>
    /// <param name="target">target a.k.a the player</param>
    /// <param name="go">go a.k.a the enemy</param>
    /// <returns>the point of contact between go and target</returns>
    public static Vector3 getPointOfContact(this GameObject go, GameObject target) {
        float angle = getAngleTo(target, go);               //this gets the angle from the target (player) to the agent this script is attached too with respect to the target
        angle = angle * Mathf.Deg2Rad;
        Vector2 direction = new Vector2(Mathf.Cos(angle) * 1, Mathf.Sin(angle) * 1);        //shoot ray in the direction with offset factored in

        // Casts 5 units from the target toward go and hits only colliders on go's layer; on a
        // miss, hit.point is zero.
        RaycastHit2D hit = Physics2D.Raycast(target.transform.position, direction, 5, 1 << go.layer);
        return new Vector3(hit.point.x, hit.point.y, target.transform.position.z);
    }

    /// <summary>
    /// Translates the game object in its LOCAL space.
    /// </summary>
    /// <param name="o">GameObject parameter.</param>
    /// <param name="x">X movement.</param>
    /// <param name="y">Y movement.</param>
    /// <param name="z">Z movement.</param>
    public static void translateLocal(this GameObject o, float x, float y, float z) {
        // UI objects move by anchoredPosition, so z is ignored for them; other objects move along
        // their own local axes.
        if(o.GetComponent<RectTransform>() != null) {
            Vector2 v = o.GetComponent<RectTransform>().anchoredPosition;
            v.x += x;
            v.y += y;
            o.GetComponent<RectTransform>().anchoredPosition = v;
        } else {
            o.transform.Translate(x,y,z,Space.Self);
        }
    }

    /// <summary>
    /// Flips the particle system
    /// </summary>
    /// <param name="flipX">If set to <c>true</c> flip x.</param>
    public static void flipParticleSystem(this GameObject o, bool flipX) {
        var main = o.GetComponent<ParticleSystem>().main;
        Vector3 pos = o.transform.localPosition;
        // The scale's z is -1 while flipped, so the position changes side only when the state does.
        if(flipX != o.transform.localScale.z < 0) pos.x *= -1;
        if(flipX) {
            main.startSpeed = new ParticleSystem.MinMaxCurve(0.01f);
            o.gameObject.SetScale(1, 1, -1);

            o.transform.localPosition = new Vector3( pos.x, pos.y, pos.z);
        } else {
            main.startSpeed = new ParticleSystem.MinMaxCurve(-0.01f);
            o.gameObject.SetScale(1,1,1);

            o.transform.localPosition = new Vector3( pos.x, pos.y, pos.z);
        }
    }
}

/*
 * Scrolls a background quad's texture with camera movement. Each fixed step it moves the quad onto
 * the camera target's x and y, takes the change since the previous step and adds it to the texture
 * offset, scaled by 3 horizontally and 6 vertically times the frame's delta time. Reading
 * Renderer.material makes a per-renderer material instance, so the offset changes only this quad.
 */
using UnityEngine;

public class QuadTextureParallax : MonoBehaviour
{
    CameraTarget _camTarget;
    Material _material;
    Vector2 _offset;


    Vector3 _prevPos;
    Vector3 _delta;


    // Use this for initialization
    void Start()
    {
        _camTarget = GameObject.Find("Main Camera").GetComponent<CameraTarget>();
        _material = gameObject.GetComponent<Renderer>().material;
        _prevPos = gameObject.transform.localPosition;
       
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        gameObject.transform.localPosition = new Vector3(_camTarget.gameObject.transform.position.x, _camTarget.gameObject.transform.position.y, 0);

        _delta = gameObject.transform.localPosition - _prevPos;
        _prevPos = gameObject.transform.localPosition;

        _offset.x += _delta.x*Time.deltaTime*3;
        _offset.y += _delta.y*Time.deltaTime*6;

        _material.SetTextureOffset("_MainTex", _offset);
    }
}

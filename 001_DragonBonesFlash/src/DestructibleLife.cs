using UnityEngine;

/// <summary>
/// Require a health pool, destroy when receive a hit with 0 remaining health
/// </summary>
public class DestructibleLife : MonoBehaviour
{
	/// <summary>
	/// Health amount
	/// </summary>
	public int Health = 5;

    private Object _disintegrateAnim;

    private void Awake()
    {
	    _disintegrateAnim = AssetManager.Instance.Load("Particles/disintegrate/Disintegrate");
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// On hit event, using with "BasicProjectile" component
    /// </summary>
    public void OnHit()
    {
        Health--;

        if (gameObject.GetComponent<FillSpriteColor>() != null)
        {
            Destroy(gameObject.GetComponent<FillSpriteColor>());
        }
        gameObject.AddComponent<FillSpriteColor>().Init(new Color(1, 0.33f, 0, 0.15f), 0.33f);
        
        if (Health == 0)
        {
	        GameObject anim = (GameObject)Instantiate(_disintegrateAnim);

	        anim.transform.SetParent(gameObject.transform);
            anim.transform.localPosition = Vector3.zero;
            
            Destroy(gameObject, 0.8f);
        }
    }
}

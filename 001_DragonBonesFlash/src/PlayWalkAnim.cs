using UnityEngine;

public class PlayWalkAnim : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        gameObject.GetComponentInChildren<Animator>().Play("Walk");
    }
}

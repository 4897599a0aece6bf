/*
 * Lets player 0's UIStart button trigger this object's Button, then ignores further presses for 60
 * frames so one press cannot fire it repeatedly.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;
using Rewired;



public class UISelectorStart : MonoBehaviour
{
    Player _rePlayer;

    void Start()
    {
        _rePlayer = ReInput.players.GetPlayer(0);
    }

    int _skipInput = 0;

    // Update is called once per frame
    void Update ()
    {

        if (_rePlayer.GetButtonDown("UIStart") && _skipInput == 0)
        {
            gameObject.GetComponent<Button>().onClick.Invoke();
            _skipInput = 60;
        }

        if (_skipInput > 0)
            _skipInput--;



    }
}

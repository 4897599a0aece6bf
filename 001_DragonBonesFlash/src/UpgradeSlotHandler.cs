using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UpgradeSlotHandler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}

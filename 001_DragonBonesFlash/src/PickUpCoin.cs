using UnityEngine;

public class PickUpCoin : PickUpBase
{
}

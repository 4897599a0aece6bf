using UnityEngine;

public class PickUpCivilian : PickUpBase
{
}

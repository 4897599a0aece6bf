using UnityEngine;

public class PickUpExit : PickUpBase
{
}

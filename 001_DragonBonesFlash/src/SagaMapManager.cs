using UnityEngine;

public class SagaMapManager
{
}

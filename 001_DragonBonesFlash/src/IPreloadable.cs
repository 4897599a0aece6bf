using UnityEngine;

public interface IPreloadable
{
}

/*
 * Empty component that CustomAd attaches to a persistent object to host its download coroutines.
 */
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class CustomAdDownloader : MonoBehaviour
{

}

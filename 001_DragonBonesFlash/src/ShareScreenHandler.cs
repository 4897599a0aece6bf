using UnityEngine;

// DESC: Shares the result screen that it sits on
public class ShareScreenHandler : MonoBehaviour
{
	public void OnShare()
	{
		Trace.Log("[Share] " + gameObject.name);
	}
}

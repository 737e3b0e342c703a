using UnityEngine;

public class FollowCamera : MonoBehaviour
{
	// The camera size for each of the first lines.
	public float[] orthoSizes;

	public void SetOrthoSize()
	{
		GetComponent<Camera>().orthographicSize = orthoSizes[GameManager.instance.lineDownCount];
	}
}

using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public Collider col;

    protected bool isLinePlaying;

	// Use this for initialization
	protected virtual void Start ()
    {
        // Colliders start off and are switched on only while the line plays.
        col = GetComponent<Collider>();
		if (col != null)
		{
			col.enabled = false;
		}
    }

    public virtual void LineStart()
    {
        isLinePlaying = true;
		if (col != null)
		{
			col.enabled = true;
		}
    }

    public virtual void LineEnd()
    {
        isLinePlaying = false;
		if (col != null)
		{
			col.enabled = false;
		}
    }

	/// <summary>
	/// Re-enabling the object restores its collider to whether its line is playing, and it looks
	/// the collider up again if Start has not run yet.
	/// </summary>
	private void OnEnable()
	{
        if (col == null)
        {
            col = GetComponent<Collider>();
        }

		if (col != null)
		{
			col.enabled = isLinePlaying;
		}
	}
}

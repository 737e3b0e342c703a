using UnityEngine;

public class Line : MonoBehaviour
{
	public float height;
	// Drawn over the line: alpha 0.8 hides it, 0 reveals it.
	public SpriteRenderer blind;

	public void SetAlpha(float alpha)
	{
		Color c = blind.color;
		c.a = alpha;
		blind.color = c;
	}
}

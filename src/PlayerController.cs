using UnityEngine;

public class PlayerController : MonoBehaviour
{
	public int life;

	// Puts the player on the checkpoint; with 1 life one hit ends the try.
	public void Initialize(int life)
	{
		this.life = life;
		transform.position = GameManager.instance.checkPoint.position;
	}

	public void LineSkip()
	{
		GameManager.instance.skippedCount++;
		GameManager.instance.MoveDown();
		transform.position = GameManager.instance.checkPoint.position;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (life <= 0)
		{
			return;
		}
		if (other.GetComponent<Obstacle>() != null)
		{
			life--;
			if (life == 0)
			{
				GameManager.instance.GameEnd();
			}
		}
		// The hole of the current line leads down to the next one.
		else if (other.GetComponent<Line>() == GameManager.instance.mapController.listLine[GameManager.instance.lineDownCount])
		{
			GameManager.instance.MoveDown();
		}
	}
}

/*
 * Moves an obstacle back and forth along one axis, from its start position to that position plus
 * distance, using Mathf.PingPong over a growing offset. It subscribes to the game start and end
 * events to resume and freeze. It can be set to move only while its line is active. At start it
 * can also place a stretched underline along its horizontal path.
 */
using UnityEngine;

public enum PingPongAxis
{
    X,
    Y
}

public class MovePingPong : Obstacle
{
    public GameObject underLine;
    public Sprite lightSpike;
    [Header("Underline")]
    public bool isCreateUnderline = true;
    public float distance = 1.0f;

    public float moveSpeed = 0.3f;

	[Header("Variable")]
	public bool isMoveOnlyLinePlaying;
    bool isPlaying = true;
    public PingPongAxis axis = PingPongAxis.X;
    /// <summary>
    /// Captured once in Start; every frame's position is computed from it, so the motion never
    /// drifts.
    /// </summary>
    Vector3 originPos;
    /// <summary>
    /// Offset fed to Mathf.PingPong. Its cycle length is distance * 2, so a random start in that
    /// range puts each obstacle at a random point of its swing.
    /// </summary>
    float addPosition;

	protected override void Start()
	{
		base.Start();
		GameManager.instance.eventGameStart += GameStart;
		GameManager.instance.eventGameEnd += GameEnd;
		originPos = transform.position;
		// Line-gated obstacles keep offset 0 here, so each one starts at its origin until
		// GameStart randomizes it.
		if (!isMoveOnlyLinePlaying)
			addPosition = Random.Range(0.0f, distance * 2);

		SetUnderLine();
	}

	private void Update()
	{
        if (isPlaying)
        {
			if (isMoveOnlyLinePlaying && !isLinePlaying) // 라인 체크
			{
				// Returning before the offset grows freezes the obstacle where it is until
				// LineStart sets isLinePlaying.
				return;
			}
			
			addPosition += moveSpeed * Time.deltaTime;

			// With distance 1 and offset 1.4, the result is 0.6, because the movement is on its
			// way back.
			float movePosition = Mathf.PingPong(addPosition, distance);

			switch (axis)
            {
                case PingPongAxis.X:
                    // z is forced to 0 whatever the original depth was.
                    transform.position = new Vector3(originPos.x + movePosition, originPos.y, 0);
					break;
                case PingPongAxis.Y:
                    transform.position = new Vector3(originPos.x, originPos.y + movePosition, 0);
                    break;
                default:
                    break;
            }
        }
	}

    public void GameStart()
    {
        isPlaying = true;
        addPosition = Random.Range(0.0f, distance * 2);
    }

    public void GameEnd()
    {
        isPlaying = false;
    }

    public void SetUnderLine()
    {
        if (isCreateUnderline && axis == PingPongAxis.X && distance > 0)
        {
            // Centered on the middle of the swing (distance 2 gives x + 1), just below the
            // obstacle, at z -1.
            Vector3 pos = new Vector3(transform.position.x + distance * 0.5f, transform.position.y - 0.007f, -1.0f);
            // Parented to the obstacle's parent, so the underline stays still while the obstacle
            // moves.
            GameObject temp = Instantiate(underLine, pos, Quaternion.identity, transform.parent);
            // Width grows with distance; the factor depends on whether distance exceeds 1. For
            // example, distance 2 gives an x scale of 6.6.
            temp.transform.localScale = new Vector3(distance * (distance > 1 ? 3.3f : 3.55f), 0.06f, 1.0f);
            GetComponentInChildren<SpriteRenderer>().sprite = lightSpike;
        }
    }
}

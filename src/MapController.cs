/*
 * Builds and stacks the vertical run of Line objects and controls how visible each one is. Awake
 * gathers the child lines and stacks them downward. Start hides every line the player has already
 * reached and re-applies that state at each game start. MakeMap can append further lines from
 * prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour {
	
	[Header("Prefab")]
	public GameObject[] prefLine;
    public List<Line> listLine; // 라인

	[Header("Variable")]
    public int lineCount = 100; // 생성할 라인 수
    public float startPositionY = 10.82f; // 시작 위치

	private void Awake()
	{
		// 크기만큼 리스트 초기화
		Line[] lines = GetComponentsInChildren<Line>();
		// The list follows the order of the children, so the first child sets the top and every
		// later line is placed below it. At least one child Line is required, or the next lines
		// throw.
		listLine = new List<Line>(lines);
		lineCount = listLine.Count;
		// 라인 위치 초기화
		float y = listLine[0].transform.localPosition.y; // 현재 y
		for (int i = 1; i < listLine.Count; i++)
		{
			Vector3 temp = listLine[i].transform.localPosition;
			// Each line sits below the previous one by its own height. With heights 1.5 and 2
			// under a first line at y 0, the lines land at -1.5 and -3.5.
			y -= listLine[i].height;
			temp.y = y;
			listLine[i].transform.localPosition = temp;
		}
	}
	
	private void Start()
	{
		// 초기화
		SetBlindAlpha(GameManager.instance.lineDownCount); // 뚫린곳 표시

		// 게임 시작 이벤트 담기
		GameManager.instance.eventGameStart += ResetBlindAlpha;
	}

	public void MakeMap()
    {
        for (int i = 0; i < lineCount; i++)
        {
			Vector3 tempPosition = new Vector3(i % 2 == 0 ? -0.2f : 0.2f, startPositionY, 0);
            GameObject tempGameObject = Instantiate(prefLine[(int)Mathf.Repeat(i, prefLine.Length)], tempPosition, Quaternion.identity, transform);
            Line tempLine = tempGameObject.GetComponent<Line>();
            startPositionY -= tempLine.height;

            listLine.Add(tempLine);
        }
    }

	public void SetBlindAlpha(int count)
	{
		for (int i = 0; i <= count; i++)
		{
			listLine[i].SetAlpha(0.0f);
		}
	}

	public void ResetBlindAlpha()
	{
		for (int i = 0; i < listLine.Count; i++)
		{
			listLine[i].SetAlpha(0.8f);
		}
		// Every line is first set to 0.8 alpha, then the reached ones are cleared again, so lines
		// from an earlier run do not stay visible.
		SetBlindAlpha(GameManager.instance.lineDownCount);
	}
}

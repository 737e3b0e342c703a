// Stand-in for the store (in-app purchases): every purchase and restore answers unpaid a moment
// later, closing the loading panel; nothing is ever granted.
using System;
using UnityEngine;

public class IapManager : MonoBehaviour
{
	public static IapManager Instance;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void BuyNoADS()
	{
		Console.WriteLine("store: buying no-ads");
		Invoke("AnswerUnpaid", 0.5f);
	}

	public void RestorePurchases()
	{
		Console.WriteLine("store: restoring purchases");
		Invoke("AnswerUnpaid", 0.5f);
	}

	void AnswerUnpaid()
	{
		Console.WriteLine("store: not paid");
		UIManager.instance.objLoadingPanel.SetActive(false);
	}
}

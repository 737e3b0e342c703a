// Stand-in for the UniShare plug-in: prints what it would do; there is no renderer to capture.
using System;
using UnityEngine;

public class UniShare : MonoBehaviour
{
	public void TakeScreenshot()
	{
		Console.WriteLine("share: screenshot taken");
	}

	public void ShareScreenshot()
	{
		Console.WriteLine("share: screenshot shared");
	}
}

// Plugin stand-in: prime31's TouchKit (global namespace). The recognizers live on a hidden object kept across scenes,
// whose Update takes the swipes the host queued (PlayerHost.TakeSwipe) and hands each one to every recognizer.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	static TouchKit instance;
	readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();

	static TouchKit Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("TouchKit");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TouchKit>();
			}
			return instance;
		}
	}

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		Instance.recognizers.Add(recognizer);
	}

	public static void removeAllGestureRecognizers()
	{
		if (instance != null)
			instance.recognizers.Clear();
	}

	void Update()
	{
		Vector2 direction;
		while (PlayerHost.TakeSwipe(out direction))
		{
			foreach (TKAbstractGestureRecognizer recognizer in recognizers.ToArray())
			{
				if (recognizers.Contains(recognizer))
					recognizer.RecognizeSwipe(direction);
			}
		}
	}
}

// Plugin stand-in: TouchKit's TKSwipeRecognizer. A swipe whose main direction is among those it detects raises
// gestureRecognizedEvent with completedSwipeDirection set.
using System;
using UnityEngine;

/// <summary>
/// Picks the swipe's dominant axis, counting equal x and y magnitudes as vertical, and ignores a
/// zero vector.
/// </summary>
public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKSwipeRecognizer> gestureRecognizedEvent;
	public TKSwipeDirection completedSwipeDirection { get; private set; }

	readonly TKSwipeDirection swipesToDetect;

	public TKSwipeRecognizer(TKSwipeDirection swipesToDetect)
	{
		this.swipesToDetect = swipesToDetect;
	}

	internal override void RecognizeSwipe(Vector2 direction)
	{
		if (direction.x == 0f && direction.y == 0f)
			return;
		TKSwipeDirection swiped;
		if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
			swiped = direction.x > 0f ? TKSwipeDirection.Right : TKSwipeDirection.Left;
		else
			swiped = direction.y > 0f ? TKSwipeDirection.Up : TKSwipeDirection.Down;
		if ((swipesToDetect & swiped) == 0)
			return;
		completedSwipeDirection = swiped;
		if (gestureRecognizedEvent != null)
			gestureRecognizedEvent(this);
	}
}

// Plugin stand-in: TouchKit's TKAbstractGestureRecognizer, the base of the recognizers TouchKit holds.
using UnityEngine;

public abstract class TKAbstractGestureRecognizer
{
	internal abstract void RecognizeSwipe(Vector2 direction);
}

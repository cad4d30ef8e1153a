// Plugin stand-in: TouchKit's TKSwipeDirection, the directions a TKSwipeRecognizer detects, as flags.
using System;

[Flags]
public enum TKSwipeDirection
{
	Left = 1 << 0,
	Right = 1 << 1,
	Up = 1 << 2,
	Down = 1 << 3,
	Vertical = Up | Down
}

using System;

namespace TorvaLix {
	/// <summary>
	/// Platforms as bit flags, so a component can name several; 0 means no platform.
	/// </summary>
	[Flags]
	public enum BuildTarget {
		WindowsStandalone = 1 << 0,
		WebGL = 1 << 1,
		Ios = 1 << 2,
		Android = 1 << 3,
		PlayStation4 = 1 << 4,
		XboxOne = 1 << 5,
		Switch = 1 << 6,
		NativeClient = 1 << 7,
		Osx = 1 << 8,
		Linux = 1 << 9,
		All = ~0
	}
}

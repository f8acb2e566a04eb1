namespace TorvaLix {
	public static class PlatformUtils {
		private static BuildTarget? _platformOverride;

		public static void SetOverride (BuildTarget? platformOverride) {
			_platformOverride = platformOverride;
		}

		public static BuildTarget CurrentTarget () {
#if UNITY_STANDALONE_WIN
			return BuildTarget.WindowsStandalone;
#elif UNITY_WEBGL
			return BuildTarget.WebGL;
#elif UNITY_IOS
			return BuildTarget.Ios;
#elif UNITY_ANDROID
			return BuildTarget.Android;
#elif UNITY_PS4
			return BuildTarget.PlayStation4;
#elif UNITY_XBOX_ONE
			return BuildTarget.XboxOne;
#elif UNITY_SWITCH
			return BuildTarget.Switch;
#elif UNITY_NACL
			return BuildTarget.NativeClient;
#elif UNITY_STANDALONE_OSX
			return BuildTarget.Osx;
#elif UNITY_STANDALONE_LINUX
			return BuildTarget.Linux;
#else
			return (BuildTarget)0;
#endif
		}

		public static bool CheckBuildTarget (BuildTarget flags) {
			if (_platformOverride != null) {
				return (_platformOverride & flags) != 0;
			}
			return (CurrentTarget () & flags) != 0;
		}

		public static bool IsEditor () {
#if UNITY_EDITOR
			return true;
#else
			return false;
#endif
		}
	}
}

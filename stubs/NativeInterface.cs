// Platform SDK stand-in: the SDK that the game calls is not to be had. This keeps the splash
// screen's progress, the sound-effects setting and whether the settings screen was shown.
namespace Outfit7.Sdk
{
    public class NativeInterface
    {
        public static class SplashScreen
        {
            public static int Progress { get; private set; }
            public static bool Hidden { get; private set; }

            public static void SetProgress(int progress)
            {
                Progress = progress;
            }

            public static void Hide()
            {
                Hidden = true;
            }
        }

        /// <summary>
        /// The SDK's application settings; a nested type so it does not clash with
        /// UnityEngine.Application.
        /// </summary>
        public class AppSettings
        {
            // Stored inverted so that the cleared state is the default: sound effects on.
            static bool sfxOff;
            public static bool SettingsShown { get; private set; }

            public bool GetSfxEnabled()
            {
                return !sfxOff;
            }

            /// <summary>
            /// The switch on the SDK's settings screen.
            /// </summary>
            public static void SetSfxEnabled(bool enabled)
            {
                sfxOff = !enabled;
            }

            public void ShowSettings()
            {
                SettingsShown = true;
            }
        }

        public AppSettings Application { get; } = new AppSettings();

        public static NativeInterface Create()
        {
            return new NativeInterface();
        }
    }
}

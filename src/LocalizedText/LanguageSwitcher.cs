using UnityEngine;

namespace LocalizedText
{
	public class LanguageSwitcher : MonoBehaviour
	{
		static LanguageSwitcher languageSwitcher;

		/// <summary>
		/// Repeated calls do nothing; the hidden object survives scene loads, so pause events keep
		/// arriving.
		/// </summary>
		public static void Create()
		{
			if (languageSwitcher != null)
			{
				return;
			}

			var gameObject = new GameObject
			{
				name = "~LanguageSwitcher",
				hideFlags = HideFlags.HideInHierarchy
			};

			DontDestroyOnLoad(gameObject);
			languageSwitcher = gameObject.AddComponent<LanguageSwitcher>();
		}

		/// <summary>
		/// Updates the text set language to the system language when returning from background.
		/// </summary>
		/// <param name="pauseStatus">Pause status.</param>
		void OnApplicationPause(bool pauseStatus)
		{
			// Only resuming matters, since the language may have changed while the app was in the
			// background.
			if (pauseStatus)
			{
				return;
			}

			var currentSystemLanguage = Application.systemLanguage;
			var textSet = SingletonTextSet.Instance;
			if (textSet.CurrentSystemLanguage == currentSystemLanguage)
			{
				return;
			}

			textSet.CurrentSystemLanguage = currentSystemLanguage;
		}
	}
}

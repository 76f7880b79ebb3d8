using UnityEngine;

namespace LocalizedText
{
	/// <summary>
	/// Singleton asset.
	/// Note: The singleton pattern created in this class resides in the Resouces folder
	/// and searches for the object linked to this class.
	/// </summary>
	public static class SingletonTextSet
	{
		const string ResourcesPath = "TextSet";

		static LocalText.TextSet instance;

		static readonly object lockObject = new UnityEngine.Object();

		public static LocalText.TextSet Instance
		{
			get
			{
				// The outer check avoids locking once loaded; the inner one stops a second load by
				// another thread.
				if (instance == null)
					lock (lockObject)
					{
						if (instance == null)
						{
							// Expects an asset named TextSet in a Resources folder; if none is
							// found, instance stays null and each access retries.
							instance = Resources.Load<LocalText.TextSet>(ResourcesPath);
							LanguageSwitcher.Create();
						}
					}
				return instance;
			}
		}
	}
}

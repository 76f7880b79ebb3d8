/*
 * Scene singleton that holds review and interstitial settings from Unity RemoteSettings, falling
 * back to defaults when keys are absent. It reparses them on each update event and answers whether
 * a given play count should trigger the review dialog.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoteSettingsManager : MonoBehaviour 
{
	public static RemoteSettingsManager Instance;

	public int ReviewVersion = 1;
	public int ShowIntroInterstitialInterval = 1;
	public int ShowRestartInterstitialInterval = 1;

	private List<int> reviewDialogInstances = new List<int>();

	void Awake()
	{
		RemoteSettingsManager.Instance = this;
	}

	void Start()
	{
		RemoteSettings.Updated += RemoteSettingsUpdated;
		// A manager made after the fetch (GameScene loaded again) reads the current values too.
		RemoteSettingsUpdated();
	}

	/// <summary>
	/// Assumes an ascending list, because the scan stops at the first larger value; with 5, 20, 50,
	/// playCount 20 returns true and 7 returns false.
	/// </summary>
	public bool ShouldShowReviewDialog(int playCount)
	{
		foreach (int instance in reviewDialogInstances)
		{
			if (instance == playCount)
				return true;
			
			if (instance > playCount)
				return false;
		}

		return false;
	}

	void RemoteSettingsUpdated()
	{
		string instances = RemoteSettings.GetString("show_review_values", "5,20,50,100");
		ReviewVersion = RemoteSettings.GetInt("review_version", 1);
		ShowIntroInterstitialInterval = RemoteSettings.GetInt("show_intro_interstitial_interval", 1);
		ShowRestartInterstitialInterval = RemoteSettings.GetInt("show_restart_interstitial_interval", 1);

		parseReviewDialogList(instances);
	}

	/// <summary>
	/// Entries are appended to the current list. The first entry that is not an integer, including
	/// the single empty entry that an empty string splits into, replaces the list with 5, 20, 50,
	/// 100 and stops parsing.
	/// </summary>
	void parseReviewDialogList(string s)
	{
		s = s.Trim();
		string[] splitted = s.Split (new char[]{ ',' });

		foreach (string t in splitted)
		{
			int n;
			if (int.TryParse (t, out n))
				reviewDialogInstances.Add (n);
			else
			{
				reviewDialogInstances = new List<int> () { 5, 20, 50, 100 };
				break;
			}
		}
	}

	void printReviewDialogInstances()
	{
		string s = string.Empty;
		foreach (var instance in reviewDialogInstances)
		{
			s += instance + ", ";
		}
		Debug.Log (s);
	}
}

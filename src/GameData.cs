/*
 * Serializable record of player statistics, settings, login times and skin unlock state. The
 * constructor fills it with defaults, and ToString summarizes it for logs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameData 
{	
	public int PlayCount;
	public int ContinueCount;
	public int ContinuousLoginCount;
	public int GameOverBefore20Count;
	public int SmallJumpCount;
	public int HighScore;
	public float AverageScore;
	public int AverageScoreCount;
	public int TodaysHighScore;
	public int BigFallCount;
	public int PowerupJumpCount;
	public int ReviewVersion;
	public int ReviewDialogCounter;
	public int ShowInterstitialCounter;
	public int RestartCounter;
	public bool NewSkin;
	public bool BgmOn;
	public bool SeOn;
	public bool AdsOn;
	public bool VibrationOn;

	/// <summary>
	/// Times are stored as DateTime.ToBinary values so they serialize as long; read them back with
	/// DateTime.FromBinary.
	/// </summary>
	public long LastLoginDateTime;
	public long FirstLoginDateTime;
	public long BoostStartFinishTime;

	public string ActiveBall;
	public string ActiveBackground;
	public List<string> UnlockedIds;
	public int AnotherField;

	public GameData()
	{
		LastLoginDateTime = System.DateTime.Now.ToBinary ();
		FirstLoginDateTime = System.DateTime.Now.ToBinary ();
		// This starts at DateTime tick 0, the earliest representable time.
		BoostStartFinishTime = new System.DateTime (0).ToBinary ();

		PlayCount = 0;
		AverageScore = 0;
		AverageScoreCount = 0;
		ContinueCount = 0;
		ContinuousLoginCount = 0;
		GameOverBefore20Count = 0;
		SmallJumpCount = 0;
		HighScore = 0;
		TodaysHighScore = 0;
		BigFallCount = 0;
		ReviewVersion = 0;
		ReviewDialogCounter = 0;
		// The interstitial counter starts at 1, while the other counters start at 0.
		ShowInterstitialCounter = 1;
		RestartCounter = 0;
		SeOn = true;
		BgmOn = false;
		AdsOn = true;
		VibrationOn = true;
		PowerupJumpCount = 0;
		// A new save starts with ball_01 and background_01 unlocked and with empty active ids.
		UnlockedIds = new List<string> ();
		UnlockedIds.Add ("ball_01");
		UnlockedIds.Add ("background_01");
		NewSkin = false;
		ActiveBall = "";
		ActiveBackground = "";
	}

	public override string ToString ()
	{
		string result = "";
		result += "Game Data\n";
		result += "---------\n";
		// ToString shows only some of the fields; averages, high scores, settings and active skin
		// ids are left out.
		result += "LastLogin: " + System.DateTime.FromBinary(LastLoginDateTime);
		result += "\nPlayCount: " + PlayCount;
		result += "\nContinueCount: " + ContinueCount;
		result += "\nContinuousLoginCount: " + ContinuousLoginCount;
		result += "\nGameOverBefore20Count: " + GameOverBefore20Count;
		result += "\nSmallJumpCount: " + SmallJumpCount;
		result += "\nBigFallCount: " + BigFallCount;
		result += "\nPowerupJumpCount: " + PowerupJumpCount;
		result += "\nUnlockedIds Count: " + UnlockedIds.Count;
		result += "\nAnotherField: " + AnotherField;
		return result;
	}
}

/*
 * Checks what outlasts a relaunch (settings, best score, unlocked skins and login days), how
 * DataSerializer stores and hides saved data, the audio settings, texts by system language, the
 * review prompt schedule, and the crypto, gzip and log helpers. Tests that relaunch set SAVE_DIR
 * before two Fresh runs so both runs share one save folder. They pass other values through
 * environment variables, because a Fresh body may capture nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Belravio;
using LocalizedText;
using UnityEngine;
using Xunit;

/// <summary>
/// Settings, save and load, texts by language, the review prompt and
/// the library calls.
/// </summary>
public class SaveSettingsAndTextTests
{
    [Fact]
    public void SettingsTheBestAndSkinsComeBackAtTheNextStart()
    {
        Environment.SetEnvironmentVariable("SAVE_DIR", Play.NewSaveDir());
        Fresh.Run(() =>
        {
            Play.Launch();
            Play.Do("click SettingsButton", "click ButtonBGM", "click ButtonSE");
            UnlockManager.Instance.gameData.UnlockedIds.Add("ball_03");
            Play.ClimbTo(6);
            // Key R ends the run so the best of 6 is recorded, and quit writes the save.
            Play.Do("key R", "quit");
            // The save file does not begin with a brace, so it is not stored as a bare JSON
            // object.
            Assert.NotEqual("{", File.ReadAllText(Path.Combine(Application.persistentDataPath, "game_data.dat")).Substring(0, 1));
        });
        Fresh.Run(() =>
        {
            Play.Launch();
            string screen = Play.Show();
            Assert.Contains("HighscoreText: 6", screen);
            // Settings start with music off and sound effects on, so one click on each gives
            // bgm_on and se_off, which the relaunch must show.
            Assert.Contains("button ButtonBGM [bgm_on]", screen);
            Assert.Contains("button ButtonSE [se_off]", screen);
            Assert.Contains("ball_03", UnlockManager.Instance.gameData.UnlockedIds);
            Play.NoErrors();
        });
    }

    [Theory]
    [InlineData(0, 2, false)]
    [InlineData(1, 3, true)]
    [InlineData(3, 0, true)]
    public void LoginDaysCountOnAndRecordThePreviousDaysBest(int daysAgo, int loginCount, bool recorded)
    {
        Environment.SetEnvironmentVariable("SAVE_DIR", Play.NewSaveDir());
        // The theory's values reach the Fresh bodies through DAYS_AGO and EXPECTED, since a body
        // may capture nothing.
        Environment.SetEnvironmentVariable("DAYS_AGO", daysAgo.ToString());
        Fresh.Run(() =>
        {
            Play.Launch();
            GameData data = UnlockManager.Instance.gameData;
            data.LastLoginDateTime = DateTime.Now.AddDays(-int.Parse(Environment.GetEnvironmentVariable("DAYS_AGO"))).ToBinary();
            data.ContinuousLoginCount = 2;
            data.TodaysHighScore = 7;
            // The background step must save these edits, because the second launch only sees what
            // is in the save folder.
            Play.Do("background");
        });
        Environment.SetEnvironmentVariable("DAYS_AGO", null);
        Environment.SetEnvironmentVariable("EXPECTED", loginCount + " " + recorded);
        Fresh.Run(() =>
        {
            Play.Launch();
            GameData data = UnlockManager.Instance.gameData;
            // Recording the previous day's best of 7 shows up as this log line.
            bool logged = Play.Log.Any(l => l.Contains("record_of_previousday / null / 7"));
            Assert.Equal(Environment.GetEnvironmentVariable("EXPECTED"), data.ContinuousLoginCount + " " + logged);
            // A recorded best clears today's best to 0; otherwise 7 stays.
            Assert.Equal(logged ? 0 : 7, data.TodaysHighScore);
            Assert.Equal(DateTime.Now.Date, DateTime.FromBinary(data.LastLoginDateTime).Date);
        });
    }

    [Fact]
    public void SavedDataNeedsItsKeyAndNothingSavedGivesNull() => Fresh.Run(() =>
    {
        Environment.SetEnvironmentVariable("SAVE_DIR", Play.NewSaveDir());
        // With an empty folder nothing is saved under game_data, so GetData gives null.
        Assert.Null(DataSerializer.GetData<GameData>("game_data"));

        // A 32-character key and a 16-character IV switch on encryption for the calls that follow.
        DataSerializer.EnableEncryption("a key of thirty-two characters..", "an iv of sixteen");
        GameData data = new GameData { HighScore = 42 };
        DataSerializer.SetData("plain", data, false);
        DataSerializer.SetData("packed", data, true);
        // Data set with false cannot be read back until Apply runs.
        Assert.Null(DataSerializer.GetData<GameData>("plain"));
        DataSerializer.Apply();
        Assert.Equal(42, DataSerializer.GetData<GameData>("plain").HighScore);
        Assert.Equal(42, DataSerializer.GetData<GameData>("packed").HighScore);
        // The unlocked id list also comes back equal by the true path.
        Assert.Equal(data.UnlockedIds, DataSerializer.GetData<GameData>("packed").UnlockedIds);

        DataSerializer.EnableEncryption("another key of 32 characters....", "an iv of sixteen");
        // Under a different key the saved data reads as null rather than throwing.
        Assert.Null(DataSerializer.GetData<GameData>("plain"));
    });

    [Fact]
    public void SettingsToggleTheSubmenuTheIconsAndTheVolumes() => Fresh.Run(() =>
    {
        Play.Start();
        AudioManager audio = AudioManager.Instance;
        // Music starts silent and sound effects start at 0.7.
        Assert.Equal(0f, audio.GetVolume(AudioManager.Type.BGM));
        Assert.Equal(0.7f, audio.GetVolume(AudioManager.Type.SE));

        Play.Do("click SettingsButton");
        Assert.Contains("animation SettingsSubMenu: settingsSubMenuAnim forward", Play.Show());
        Play.Do("click ButtonBGM", "click ButtonSE");
        // One click on each button turns music to full and effects off.
        Assert.Equal(1f, audio.GetVolume(AudioManager.Type.BGM));
        Assert.Equal(0f, audio.GetVolume(AudioManager.Type.SE));
        Assert.Contains("button ButtonBGM [bgm_on]", Play.Show());
        Assert.Contains("button ButtonSE [se_off]", Play.Show());
        Play.Do("click SettingsButton");
        Assert.Contains("animation SettingsSubMenu: settingsSubMenuAnim backward", Play.Show());
        Play.Do("click ButtonSE");
        // Clicking the effects button again brings back 0.7, even with the submenu closed.
        Assert.Equal(0.7f, audio.GetVolume(AudioManager.Type.SE));

        // The track asked for while it fades out plays on.
        audio.StopBGMWithFade();
        audio.PlayBGM(Belravio.Audio.BGM.bgm_1);
        Play.Do("seconds 2");
        Assert.True(Program.Find("~AudioManager").GetComponent<AudioSource>().isPlaying);
        Play.NoErrors();
    });

    [Fact]
    public void TextsFollowTheSystemLanguageAndItsChangeInBackground() => Fresh.Run(() =>
    {
        Play.Start("ja_JP.UTF-8");
        Play.Do("click ButtonSkins");
        Assert.Contains("SkinsTitle: スキン", Play.Show());
        Play.Do("click BackButton", "background");
        // LANG changes while the app is in the background and is read again when it returns to the
        // foreground.
        Environment.SetEnvironmentVariable("LANG", "en_GB.UTF-8");
        Play.Do("foreground", "click ButtonSkins");
        Assert.Contains("SkinsTitle: Skins", Play.Show());
        Play.NoErrors();
    });

    [Fact]
    public void TheReviewPromptOpensOnItsScheduleAfterANoContinueGameOver() => Fresh.Run(() =>
    {
        Play.Start();
        RemoteSettingsManager remote = RemoteSettingsManager.Instance;
        // Between 0 and 119, only 5, 20, 50 and 100 are review counts.
        Assert.Equal(new[] { 5, 20, 50, 100 }, Enumerable.Range(0, 120).Where(remote.ShouldShowReviewDialog));

        // No skin left to unlock: a game over that unlocks one asks for no review.
        UnlockManager.Instance.gameData.UnlockedIds.AddRange(UnlockManager.Instance.BallList.Balls.Select(b => b.Id));
        UnlockManager.Instance.gameData.UnlockedIds.AddRange(UnlockManager.Instance.BackgroundList.Backgrounds.Select(b => b.Id));
        // From 4, the next game over without a continue raises the counter to 5, which is on the
        // schedule.
        UnlockManager.Instance.gameData.ReviewDialogCounter = 4;
        // Twelve floors of breakable walls from floor 20 make the ball fall and end the game.
        Play.FallingTower(20, 12);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Play.Do("click ContinueButton");
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER_ACHIEVEMENTS, 20, "the game over with no continue");
        Play.Until(() => NativeUtilsPlugin.OpenDialog != null, 1, "the review dialog");
        Assert.Contains("dialog: Enjoying the game? - Please rate us on Google Play. [Rate now] [Later]", Play.Show());
        Assert.Equal(5, UnlockManager.Instance.gameData.ReviewDialogCounter);

        Play.Do("dialog cancel");
        // Cancelling leaves no review version saved.
        Assert.Equal(0, UnlockManager.Instance.gameData.ReviewVersion);
        // A counter of 19 makes the next game over reach 20, the next count on the schedule.
        UnlockManager.Instance.gameData.ReviewDialogCounter = 19;
        // The ad must close and a new game must be running before the next fall can start.
        Play.Until(() => AndroidStandIns.IronSource.ShowingAd == null && GameController.CurrentState == GameState.RUNNING, 10, "a new game");

        // GameScene loaded again after the skins screen keeps the schedule.
        Play.Do("click ButtonSkins", "click BackButton");
        Play.FallingTower(20, 12);
        Play.Until(() => GameController.CurrentState == GameState.GAME_OVER, 10, "game over");
        Play.Do("click ContinueButton");
        Play.Until(() => NativeUtilsPlugin.OpenDialog != null, 20, "the review dialog");
        Play.Do("dialog ok");
        // Accepting stores the review version from the remote settings.
        Assert.Equal(RemoteSettingsManager.Instance.ReviewVersion, UnlockManager.Instance.gameData.ReviewVersion);
        Play.NoErrors();
    });

    [Fact]
    public void CryptoGzipAndLogWork() => Fresh.Run(() =>
    {
        byte[] text = Encoding.UTF8.GetBytes("floor 42, floor 42, floor 42");
        byte[] sealedBytes = CryptoUtil.Encrypt(text, "key");
        // Encryption changes the bytes, and the same key gets them back; another key throws a
        // CryptographicException.
        Assert.NotEqual(text, sealedBytes);
        Assert.Equal(text, CryptoUtil.Decrypt(sealedBytes, "key"));
        Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => CryptoUtil.Decrypt(sealedBytes, "other key"));
        // Hashes come back as lowercase hexadecimal text.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptoUtil.Hash("abc", CryptoUtil.HashAlgorithm.MD5));
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", CryptoUtil.Hash("abc", CryptoUtil.HashAlgorithm.SHA1));
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", CryptoUtil.Hash("abc", CryptoUtil.HashAlgorithm.SHA256));

        byte[] packed = GZipUtil.Compress(text);
        // Compressed data opens with the gzip signature bytes 0x1f 0x8b.
        Assert.Equal(new byte[] { 0x1f, 0x8b }, packed.Take(2));
        Assert.Equal(text, GZipUtil.Uncompress(packed));

        StringWriter errors = new StringWriter();
        TextWriter stderr = Console.Error;
        // Console.Error is redirected to capture the log output, and finally restores it even if a
        // call throws.
        Console.SetError(errors);
        try
        {
            Log.Debug("floor {0}", 42);
            Log.Warn("low");
        }
        finally
        {
            Console.SetError(stderr);
        }
        // Debug formats its arguments into the message, and Warn adds a "Warning: " prefix; each
        // call writes one line.
        Assert.Equal("floor 42" + Environment.NewLine + "Warning: low" + Environment.NewLine, errors.ToString());
    });
}

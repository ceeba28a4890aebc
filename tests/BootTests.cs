// Boot, stage start, pause and back key, options, present and the web server (JOBS 1, 3, 10, 19, 20, 22).
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact starts from a fresh save folder and session made by GameTest, so values such as 120
/// gems and the tutorial window are those of a new save.
/// </summary>
public class BootTests : GameTest
{
	// Server seconds as csWeb counts them.
	static long ServerNow => DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1424640388;

	// Runs frames one at a time, giving the local server real time to answer, until done (at most n frames).
	bool Until(Func<bool> done, int n = 40)
	{
		// Each pass sleeps 50 ms of real time so the local server can answer, then runs one
		// simulated frame. With the default n of 40 that is about 2 s of real time. done() is
		// checked once more after the loop, so a condition met on the last frame still counts.
		for (int i = 0; i < n && !done(); i++) { Thread.Sleep(50); Do("frames 1"); }
		return done();
	}

	[Fact]
	public void TitleSceneMakesSaveDefaultsAsksServerAndLoadsStageAfterOneSecond()
	{
		// The first frame runs the title scene, which writes the save defaults and sends the
		// version request.
		Do("frames 1");
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Equal(120, csKey.GetCash());
		Assert.Equal(1, csKey.GetInt("PP_SOUNDBGM"));
		Assert.Equal("0/0/0/", csKey.GetString("PP_NOTIFICATION"));
		Assert.NotNull(csStart.Instance.directPlayPlacement);
		// Waits until the saved PP_VERSION equals the local server's version, which shows that the
		// server's answer has been handled.
		Assert.True(Until(() => csKey.GetInt("PP_VERSION") == S.Server.Version));
		while (Application.loadedLevelName == "Loading") Do("frames 1");
		// The loading scene moves on after one simulated second. The 0.1 s margin allows for the
		// frame that crosses the second.
		Assert.InRange(Time.time, 1f, 1.1f);
		Assert.Equal("stage", Application.loadedLevelName);
		Assert.False(N.winVersion.activeSelf);   // the server's version is the game's own
		Assert.Contains("winTutorial", Do("frames 1"));   // a new save starts with the tutorial
		NoExceptions();
	}

	[Fact]
	public void StageStartRoutesBySavedGameMode()
	{
		ToLobby();
		Do("press Ngui btn_lobby");   // 6: lobby
		Do("frames 1");
		Assert.Equal(Manager.GAMEMODE.Lobby, M.GameMode);
		Assert.True(N.winMenu.activeSelf);
		Assert.False(N.ui_inGame.activeSelf);

		Do("press Ngui btn_ReStart");   // 5: the stage starts anew through btn_start
		Do("frames 1");
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Assert.True(N.ui_inGame.activeSelf);
		Assert.False(N.winMenu.activeSelf);
		Assert.Equal((int)Manager.GAMEMODE.Play, csKey.GetInt("PP_GAMEMODE"));

		csKey.SetInt("PP_GAMEMODE", 2);   // continue: play on, without btn_start
		// Loads the stage scene directly, without going through the title, so only the saved
		// PP_GAMEMODE decides what the start does.
		Application.LoadLevel("Stage");
		Do("frames 2");
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Assert.Equal(2, csKey.GetInt("PP_GAMEMODE"));
		Assert.False(N.winMenu.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void LobbyOpensUpgradeWindowOnceWhenSaveAsks()
	{
		ToLobby();
		// A save flag of 1 asks the next lobby to open the upgrade window. The lobby clears the
		// flag, so the second visit opens nothing.
		csKey.SetInt("PP_LOBBY", 1);
		Do("press Ngui btn_lobby");
		Do("frames 1");
		Assert.True(N.winMenuWindow[0].activeSelf);
		Assert.Equal(0, csKey.GetInt("PP_LOBBY"));
		Do("press Ngui win_UpgradeClose");
		Do("press Ngui btn_lobby");
		Do("frames 1");
		Assert.False(N.winMenuWindow[0].activeSelf);
		NoExceptions();
	}

	[Fact]
	public void BackKeyPausesPlayAndDebugKeysSetGameSpeedAndSkipAStage()
	{
		ToLobby();
		Do("press Ngui btn_start");
		Do("key escape");
		Assert.Equal(Manager.GAMEMODE.Pause, M.GameMode);
		Assert.True(N.winPause.activeSelf);
		// A one-second wait while paused must leave Time.time unchanged.
		float t = Time.time;
		Do("wait 1");
		Assert.Equal(t, Time.time);
		Do("key escape");   // the back key closes the pause too
		Assert.Equal(Manager.GAMEMODE.Play, M.GameMode);
		Assert.False(N.winPause.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		// The debug keys q and e set timeScale to 0.1 and back to 1.
		Do("key q");
		Assert.Equal(0.1f, Time.timeScale);
		Do("key e");
		Assert.Equal(1f, Time.timeScale);
		Do("wait 1");
		int stage = M.currentStage;
		Do("key x");   // skips to the next stage
		Assert.Equal(stage + 1, M.currentStage);
		NoExceptions();
	}

	[Fact]
	public void BackKeyInLobbyOpensQuitWindowAndQuitEndsTheGame()
	{
		ToLobby();
		Do("press Ngui btn_lobby");
		Do("key escape");
		// winMenuWindow[4] is the quit window. While it is open, the start button is hidden.
		Assert.True(N.winMenuWindow[4].activeSelf);
		Assert.False(N.ui_btnStart.activeSelf);
		Do("press Ngui win_QuitClose");
		Assert.False(N.winMenuWindow[4].activeSelf);
		Assert.True(N.ui_btnStart.activeSelf);
		// S.Quit stays false until the Quit button itself is pressed, so closing the window must
		// not end the game.
		Assert.False(S.Quit);
		Do("key escape");
		Do("press Ngui Quit");
		Assert.True(S.Quit);
		NoExceptions();
	}

	[Fact]
	public void OptionsKeepSoundSpawnCountAndDeathType()
	{
		ToLobby();
		Do("press Ngui win_OptionOpen");
		Assert.True(N.winMenuWindow[3].activeSelf);
		Do("press Ngui btn_SoundBGM go_btn_Sound[0]");
		Do("press Ngui btn_SoundEffect go_btn_Sound[1]");
		Assert.Equal("btn_mute_gray", N.go_btn_Sound[0].GetComponent<UISprite>().spriteName);
		Assert.Equal(0f, NGUITools.bgmVolume);
		NGUITools.lastSound = null;
		// With effects muted, no sound is recorded. lastSound is cleared first so that an earlier
		// sound cannot make the check pass.
		Do("press Ngui btn_SpawnCountUP");
		Assert.Null(NGUITools.lastSound);   // effects muted
		Do("press Ngui btn_SpawnCountUP");
		Assert.Equal("10", N.SpawnCount_Lebel.text);
		// The label reads 10 here, and three presses down only bring it to 5.
		for (int i = 0; i < 3; i++) Do("press Ngui btn_SpawnCountDown");
		Assert.Equal("5", N.SpawnCount_Lebel.text);   // not below 5
		Do("press Ngui btn_changeMobsDeath");
		Assert.Equal(1, csKey.GetInt("PP_DEATHTYPE"));

		// The lobby reload rereads the options from the save: both sounds stay off, the spawn
		// count stays 5, and a second press toggles the death type from 1 back to 0.
		Do("press Ngui btn_lobby");   // the next stage start keeps them
		Do("frames 1");
		Assert.False(csSound.Instance.OnSoundBGM);
		Assert.False(csSound.Instance.OnSoundEffect);
		Assert.Equal(5, csKey.GetSpawn());
		Do("press Ngui btn_changeMobsDeath");
		Assert.Equal(0, csKey.GetInt("PP_DEATHTYPE"));
		NoExceptions();
	}

	[Fact]
	public void ResetDeletesSaveAndStartsOverAtTitle()
	{
		ToLobby();
		// Money and a bag item are added so that the reset can be seen to clear them while
		// restoring the 120 starting gems.
		csKey.AddMoney(300);
		csKey.AddBagItem("a0_0");
		Do("press Ngui btn_reset");
		Assert.Equal("Loading", Application.loadedLevelName);
		Do("frames 1");
		Assert.Equal(0, csKey.GetMoney());
		Assert.Equal(120, csKey.GetCash());
		Assert.Equal("0", csKey.GetBagItem(0));
		// 1.5 s covers the one-second loading scene plus the stage's first frames, where the
		// tutorial window appears again.
		Assert.Contains("winTutorial", Do("wait 1.5"));
		NoExceptions();
	}

	[Fact]
	public void PresentTimeComesFromServerWithGiftNotification()
	{
		ToLobby();
		csKey.SetInt("PP_THIEF_PRESENT", 1);
		Do("press Ngui btn_lobby");
		// A scheduled notification id shows that the server's time answer has arrived and the
		// present was given.
		Assert.True(Until(() => csKey.GetNotificationId(0) != 0));
		Assert.Equal(0, csKey.GetInt("PP_THIEF_PRESENT"));
		// The 5 s range allows for request time and a second rolling over between the server and
		// the test.
		Assert.InRange(csKey.GetPresentTime(), ServerNow - 5, ServerNow);
		Assert.Contains(csKey.GetNotificationId(0), AndroidNotificationManager.instance.scheduled);
		Assert.False(N.go_btnPresent.activeSelf);

		csKey.SetInappAtfChose(true);   // a bought artifact still to choose waits as a present
		Do("press Ngui btn_lobby");
		Do("frames 1");
		Assert.True(N.go_btnPresent.activeSelf);

		csKey.SetInt("PP_THIEF_PRESENT", 1);   // the time asked at csWeb's start renews the present timer too
		csKey.SetPresentTime(0);
		csWeb.Instance.GetTime();
		Assert.True(Until(() => csKey.GetInt("PP_THIEF_PRESENT") == 0));
		// The stored value plus the game clock gives the server's time. For example, an answer of
		// 1000 at Time.time 3 is stored as 997.
		Assert.InRange(csKey.GetPresentTime() + (int)Time.time, ServerNow - 5, ServerNow);   // ConnectTime, as csWeb keeps it
		NoExceptions();
	}

	[Fact]
	public void ServerTimeAndNewerVersionReachCsWebAndOpenVersionWindow()
	{
		// A second local server in its own folder reports version 3, newer than the game's 2. The
		// finally block stops it even when an assertion fails.
		GameServer v3 = GameServer.Start(Path.Combine(Dir, "v3"), 0, 3);
		try
		{
			Do("frames 1");
			Assert.True(Until(() => csKey.GetInt("PP_VERSION") == 3));
			// After 1.1 s the stage has loaded, and the newer server version opens the version
			// window.
			Do("wait 1.1");
			Assert.True(N.winVersion.activeSelf);
			Assert.Equal(2, csKey.GetInt("PP_VERSION"));   // told once
			Assert.True(Until(() => csWeb.Instance.ConnectTimeServer));
			Assert.InRange(csWeb.Instance.ConnectTime + (int)Time.time, ServerNow - 5, ServerNow);
			NoExceptions();
		}
		finally { v3.Stop(); }
	}
}

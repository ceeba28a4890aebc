// Each test runs the game as the start program does: a new save folder, the local web server, the
// title scene, then typed commands through Session. The engine is one per process, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected static Manager M => Manager.Instance;
	protected static Ngui N => Ngui.Instance;
	protected readonly Session S;
	protected readonly string Dir;

	protected GameTest()
	{
		Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		S = new Session(Dir);
	}

	// A new save up to the lobby of the stage scene, with the tutorial window closed.
	protected void ToLobby()
	{
		S.Do("wait 1.5");
		S.Do("press Ngui win_TutorialClose");
	}

	protected string Do(string command) { return S.Do(command); }
	protected static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }
	protected void NoExceptions() { Assert.Empty(S.Exceptions); }

	public void Dispose()
	{
		S.Dispose();
		try { Directory.Delete(Dir, true); } catch (IOException) { }
	}
}

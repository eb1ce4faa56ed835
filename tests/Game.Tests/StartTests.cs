/*
 * Starts the program by hand to check what its first frame sets up, then checks timer timing and
 * an event sent from inside another event's handler.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartCreatesTheManagersSendsAllManagersInitializedAndAppliesRemoteSettings()
		{
			string dataPath = TestGame.NewDataPath();
			File.WriteAllText(Path.Combine(dataPath, "RemoteSettings.json"), "{\"prop_days_total\": 9}");
			// The scene is loaded directly, not through TestGame.Start, so an inactive EverLoop
			// object can be put in place before the first frame runs.
			Player.Scene.Load(dataPath);
			var everLoop = new GameObject("EverLoop");
			everLoop.SetActive(false);
			SceneObjectContainer.Instance.EverLoopController = everLoop;

			Player.Program.RunFrames(1);

			Assert.NotNull(Engine.Instance.ManageriOS);
			Assert.NotNull(Context.Me.AssetManager);
			// FXManager syncs the ambient loop with the SFX setting on AllManagersInitialized.
			Assert.True(everLoop.activeSelf);
			// The 9 comes from the prop_days_total setting written above.
			Assert.Equal(9, DebugEngine.Instance.daysLeftToWin);
			Assert.True(DebugEngine.Instance.IsFreeVersion);

			bool fired = false;
			// The 0.5 s timer has not fired after 0.4 s but has fired after 0.6 s, and it hands
			// back its cookie.
			Context.Me.TimerManager.RegisterTimer(0.5f, cookie => fired = (string)cookie == "done", "done");
			TestGame.Run("wait 0.4");
			Assert.False(fired);
			TestGame.Run("wait 0.2");
			Assert.True(fired);
		}

		[Fact]
		public void AnEventSentFromAHandlerKeepsTheOuterPayload()
		{
			TestGame.Start();
			EventManager events = Context.Me.EventManager;
			string seenBySecond = null;
			events.RegisterObserver(EventId.ShowDebugText, (id, args) => events.SendEvent(EventId.ShowNotificationText, "inner"));
			events.RegisterObserver(EventId.ShowDebugText, (id, args) => seenBySecond = args.StringValue);

			// The first observer sends an inner event while this one is being delivered, and the
			// second observer must still see "outer".
			events.SendEvent(EventId.ShowDebugText, "outer");

			Assert.Equal("outer", seenBySecond);
		}
	}
}

/*
 * Checks what a stored language and the developer options change in a started game: the font the
 * language puts on every text, the debug toggle that makes the runner unkillable, and the test
 * track that replaces the course. Each test builds its own Play from a hand-made save and reads
 * the printed screen and the game's singletons.
 */
using System.Linq;
using Xunit;

public class FontAndDebugTests
{
	[Fact]
	public void TheLanguageGivesTheTextsItsFont()
	{
		// The stored language is loaded on the loading screen and the game's texts alike.
		Play p = new Play(Play.SaveWith("tutorial b False", "lang s ja-JP"));
		// Carriage returns are dropped so that the "\n" in the expected line matches on any
		// platform.
		Assert.Contains("font: japaneseFont\n", p.Run("show").Replace("\r", ""));
		Assert.Equal("japaneseFont", FontManagerLoading.Instance.texts[0].font.name);
		// The language is changed from the options screen, which is opened first.
		Assert.Contains("font: cyrillicFont\n", p.Run("press UIManager.ShowOptions", "press UIManager.SetLanguage ru-RU", "show").Replace("\r", ""));
		Assert.Contains("font: defaultFont\n", p.Run("press UIManager.SetLanguage en-US", "show").Replace("\r", ""));
	}

	[Fact]
	public void TheDebugToggleSwitchesInvincibility()
	{
		Play p = new Play(Play.SaveWith("tutorial b False"), "--debug-group");
		// Invincibility is on before the run, so the kill leaves the game playing.
		p.Run("click debugToggleInvincibility", "press UIManager.Play", "wait 4", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 2");
		Assert.Equal(GameManager.gameState.PLAYING, GameManager.SharedInstance().currentGameState);
		// The second click turns it off again, and the same kill now ends the run.
		Assert.Contains("screen: dead", p.Run("click debugToggleInvincibility", "press PlayerController.Kill REGULAR_OBSTACLE", "wait 2", "show"));
	}

	[Fact]
	public void TheTestTrackIsLaidAllTheRun()
	{
		// The testing option lays the test track, and the debug group gives the toggle that keeps
		// the 20 seconds free of deaths.
		Play p = new Play(Play.SaveWith("tutorial b False"), "--testing", "--debug-group");
		string s = p.Run("click debugToggleInvincibility", "press UIManager.Play", "wait 20", "show");
		Assert.Contains("textCurrentTrack: TestTrack", s);
		Assert.DoesNotContain("error:", s);
		Assert.All(GameManager.SharedInstance().levelManager.trackList, t => Assert.Equal("TestTrack", t.name));
	}
}

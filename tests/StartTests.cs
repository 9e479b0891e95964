/*
 * Drives a fresh game through the Play harness: the main menu shows first, and pressing Play then
 * waiting five seconds reaches the in-game screen, PLAYING state and a runner past z 10.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void PlayFromTheMainMenuStartsARun()
	{
		Play p = new Play();
		Assert.Contains("screen: main", p.Run("show"));
		string screen = p.Run("press UIManager.Play", "wait 5", "show");
		Assert.Contains("screen: inGame", screen);
		Assert.Contains("inGameTextScore:", screen);
		Assert.DoesNotContain("error:", screen);
		Assert.Equal(GameManager.gameState.PLAYING, GameManager.SharedInstance().currentGameState);
		Assert.True(GameManager.SharedInstance().minigame01Manager.players[0].transform.position.z > 10f);
	}
}

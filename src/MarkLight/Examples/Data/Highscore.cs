/*
 * Pairs a player with the score that player reached.
 */
namespace MarkLight.Examples.Data
{
	public class Highscore
	{
		public int Score;
		public Player Player;
	}
}

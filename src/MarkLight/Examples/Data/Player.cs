/*
 * Holds a player's first and last name as plain fields.
 */
namespace MarkLight.Examples.Data
{
	public class Player
	{
		public string FirstName;
		public string LastName;
	}
}

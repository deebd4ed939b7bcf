/*
 * Describes one level and chooses its template id: "LockedLevel" while locked, otherwise "Stars"
 * followed by the star count.
 */
namespace MarkLight.Examples.Data
{
	public class Level
	{
		public bool IsLocked;
		public int Stars;
		public int Number;

		public string GetTemplateId()
		{
			if (IsLocked)
			{
				return "LockedLevel";
			}

			return string.Format("Stars{0}", Stars);
		}
	}
}

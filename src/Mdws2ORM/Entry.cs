namespace Mdws2ORM
{
	/// <summary>
	/// One entry read from a file.
	/// </summary>
	public class Entry
	{
		public string Ien { get; set; }
	}
}

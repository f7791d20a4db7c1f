namespace Mdws2ORM
{
	/// <summary>
	/// The arguments of one get call.
	/// </summary>
	public class GetParam
	{
		public string Flags { get; set; }
	}
}

namespace Mdws2ORM
{
	/// <summary>
	/// The arguments of one list call, built by ListParamBuilder.
	/// </summary>
	public class ListParam
	{
		public string Index { get; set; }
		public string Screen { get; set; }
		public string Number { get; set; }
		public string From { get; set; }
		public string Part { get; set; }
		public string Flags { get; set; }
		public string Identifier { get; set; }
	}
}

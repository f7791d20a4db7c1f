namespace Mdws2ORM
{
	public static class GetParamBuilder
	{
		/// <summary>
		/// Internal values.
		/// </summary>
		public static GetParam DefaultParam
		{
			get { return new GetParam { Flags = "I" }; }
		}
	}
}

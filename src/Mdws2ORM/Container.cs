namespace Mdws2ORM
{
	/// <summary>
	/// Holds the single field read by a map from SingleMapFactory.
	/// </summary>
	public class Container<T>
	{
		public T Item { get; set; }
	}
}

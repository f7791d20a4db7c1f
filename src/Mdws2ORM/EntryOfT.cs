/*
 * Adds the mapped entity to Entry; Session.Read sets the IEN from the line's first piece.
 */
namespace Mdws2ORM
{
	public class Entry<T> : Entry
	{
		public T Entity { get; set; }
	}
}

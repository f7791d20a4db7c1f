using System.Collections.Generic;
using Mdws2ORM;

namespace BMS.VistaIntegration.Mdws.Commands
{
	/// <summary>
	/// Lists one page in IEN order: the entries after From, at most MaxCount, screened by
	/// GetScreen. Last keeps the IEN of the page's last entry, so the caller can set From to it for
	/// the next page; HasMore stays true until a page comes back shorter than MaxCount.
	/// </summary>
	public abstract class BaseListCommand<T> where T : class
	{
		private bool hasMore = true;

		public int? MaxCount { get; set; }

		public string From { get; set; }

		public string Last { get; private set; }

		public bool HasMore
		{
			get { return hasMore; }
		}

		protected virtual string GetScreen() { return string.Empty; }

		protected abstract List<T> GetList(ISession session, ListParam param, out Entry lastEntry);

		public List<T> Execute(ISession session)
		{
			var builder = new ListParamBuilder();
			builder.Index("#");
			builder.From(From);
			builder.Screen(GetScreen());

			if (MaxCount.HasValue)
				builder.Number(MaxCount.Value.ToString());

			Entry lastEntry;
			var result = GetList(session, builder.Build(), out lastEntry);

			if (lastEntry != null)
				Last = lastEntry.Ien;

			// Without MaxCount the one page holds everything.
			hasMore = MaxCount.HasValue && result.Count == MaxCount.Value;

			return result;
		}
	}
}

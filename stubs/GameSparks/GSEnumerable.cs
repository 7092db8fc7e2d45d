// Stands in for the GameSparks SDK's GSEnumerable: a list of GSData items seen as typed entries.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSEnumerable<T> : IEnumerable<T>
	{
		readonly List<object> items;
		readonly Func<GSData, T> create;

		public GSEnumerable(List<object> items, Func<GSData, T> create)
		{
			this.items = items;
			this.create = create;
		}

		public IEnumerator<T> GetEnumerator()
		{
			if (items == null)
			{
				yield break;
			}
			foreach (object item in items)
			{
				if (item is GSData data)
				{
					yield return create(data);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

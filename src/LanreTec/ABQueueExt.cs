/*
 * Adds each item of a list to a queue in list order; a null list adds nothing.
 */
using System.Collections.Generic;

namespace LanreTec
{
	public static class ABQueueExt
	{
		public static void Enqueue<T>(this Queue<T> queue, IList<T> list)
		{
			if(list != null)
			{
				for(int i=0; i<list.Count; i++)
					queue.Enqueue(list[i]);
			}
		}
	}
}

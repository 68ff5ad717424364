/*
 * Two date-based activity queries, each answering with either a string or the requested value.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Activity;
using Velvivio.Toolkit;

namespace Velvivio.Service.Activity
{
	public interface IActivityService
	{
		Task<IEither<string, float>> TotalElapsedTime(DateTime date);
		/// <summary>
		/// The isEnd flag comes back together with the activity list fetched for the integer pair
		/// range.
		/// </summary>
		Task<IEither<string, (bool isEnd, IList<IActivity> activities)>> Get(DateTime date, IRight<Tuple<int, int>> range);
	}
}

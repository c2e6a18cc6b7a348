/*
 * Walks an automation interval collection by index. Count is asked on every MoveNext and Item on
 * every Current, so the enumerator sees the collection as it is at each call.
 */
using System.Collections;
using torneTec.Visualization.Automation;

namespace torneTec.Visualization.Instruments
{
	/// <summary>
	/// Enumerates the elements of a multi-state intervals collection.
	/// </summary>
	public class MutliStateIntervalsAutomationEnumerator : IEnumerator
	{
		IViMultiStateIntervals intervalCollection;
		int index = -1;
		public MutliStateIntervalsAutomationEnumerator(IViMultiStateIntervals multiStateIntervals)
		{ 
			intervalCollection = multiStateIntervals;
		}

		#region IEnumerator Members

		public object Current
		{
			get
			{
				// Before the first MoveNext, or after Reset, the index is -1 and is passed to Item
				// unchecked.
				return intervalCollection.Item(index);
			}
		}

		public bool MoveNext()
		{
			// The walk stops once index + 1 reaches Count. An empty collection returns false at
			// once.
			if (intervalCollection.Count > index + 1)
			{
				index++;
				return true;
			}
			return false;
		}

		public void Reset()
		{
			index = -1;
		}
		#endregion
	}
}

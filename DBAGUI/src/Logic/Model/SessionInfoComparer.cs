#region using
using System.Collections.Generic;
using DBAGUI.Logic.GUI;

#endregion

namespace DBAGUI.Logic.Model
{
	/// <summary>
	/// Comparer of SessionInfo. It presumes type of columns, defines method of comare. 
	/// </summary>
	class SessionInfoComparer : IComparer<SessionInfo>
	{
		private string nameColumn;
		private MainFormController.SortOrder order;

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="sortPropertyName">Name of column, which should be sorted</param>
		/// <param name="order">Sort order</param>
		public SessionInfoComparer(string sortPropertyName, MainFormController.SortOrder order)
		{
			// The name is checked only in Compare.
			nameColumn = sortPropertyName;
			this.order = order;
		}

		#region IComparer implementation

		/// <summary>
		/// Implements of comparer method.
		/// </summary>
		/// <param name="x">First object to campare</param>
		/// <param name="y">second object to campare</param>
		/// <returns>value greater than zero if the x is greater than y; 
		/// zero if the x is equals y; value less than zero if the x is less than y</returns>
		public int Compare(SessionInfo x, SessionInfo y)
		{
			int returnValue = 0;
			switch (nameColumn)
			{
				case "IpAddress":
					returnValue = string.CompareOrdinal(x.IpAddress, y.IpAddress);
					break;
				case "SiteName":
					returnValue = string.CompareOrdinal(x.SiteName, y.SiteName);
					break;
				case "Status":
					// Status uses its own CompareTo, so x.Status must not be null.
					returnValue = x.Status.CompareTo(y.Status);
					break;
				default:
					// Only these three column names can be sorted; any other name throws here, on
					// the first comparison the sort makes, not when the comparer is built.
					throw new System.NotSupportedException(string.Format("Sort is not supported by column {0}", nameColumn));
			}
			// reverse direction if sort is descending
			return returnValue * (order == MainFormController.SortOrder.Ascending ? 1 : -1);
		}

		#endregion
	}
}

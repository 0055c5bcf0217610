/*
 * Carries a column and its integer index as read-only values for events about changes to a column
 * collection.
 */
using System;

namespace torneTec.Visualization.Instruments.MultiVariableArray
{
	public class ColumnCollectionStateChangedEventArgs : EventArgs
	{
		public ColumnCollectionStateChangedEventArgs (int index, ColumnBase column)
		{
			Index = index;
			Column = column;
		}

		public ColumnBase Column {get;}

		public int Index {get;}
	}
}

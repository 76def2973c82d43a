using System;

namespace AlviVik.XAMLUtilities
{
	/// <summary>
	/// Refreshes the owner in its parent list when the property is invalidated
	/// </summary>
	public class RefreshListPropertyStorageAttribute : PropertyStorageAttribute
	{
		public override void InvalidateProperty(object owner, IDataSource dataSource, Func<object> currentValueGetter)
		{
			var listedObject = owner as IListedObject;

			// Only owners listed in an IObservableList are refreshed; for any other owner this
			// does nothing.
			if (listedObject != null && listedObject.ParentList != null)
			{
				var observableList = listedObject.ParentList as IObservableList;

				if (observableList != null)
				{
					observableList.RefreshItem(owner);
				}
			}
		}
	}
}

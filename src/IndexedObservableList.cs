/*
 * Observable list that also indexes its data items by ID, so FindByID is a dictionary lookup. The
 * insert, remove, clear and set hooks keep that index in step with the list. Update brings the
 * list in line with a set of IDs: matching items are repopulated, other items of that type are
 * removed, and IDs with no item get a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AlviVik.XAMLUtilities
{
    public class IndexedObservableList<TElementType> : ObservableList<TElementType>
    {
        private Dictionary<string, TElementType> byId = new Dictionary<string,TElementType>();

        protected override void InsertItem(int index, TElementType item)
        {
            base.InsertItem(index, item);
            var dataItem = item as IDataItem;
            if (dataItem != null)
            {
                TElementType oldItem;
                // Inserting an item whose ID is already present removes the older item, so each ID
                // maps to one item.
                if (byId.TryGetValue(dataItem.ID, out oldItem))
                    Remove(oldItem);
                byId.Add(dataItem.ID, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            var dataItem = this[index] as IDataItem;
            if (dataItem != null)
            {
                byId.Remove(dataItem.ID);
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            byId.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Replacing goes through RemoveItem and InsertItem, so the index drops the old ID and adds
        /// the new one.
        /// </summary>
        protected override void SetItem(int index, TElementType item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        public TElementType FindByID(string id)
        {
            TElementType item;
            if (id != null && byId.TryGetValue(id, out item))
                return item;
            return default(TElementType);
        }

        public void Update<TType>(IEnumerable<string> ids, Action<TType, string> populate) where TType : TElementType, IDataItem, new()
        {
            // For a reference type default is null, so a new instance is made; for a value type
            // the default value is used.
            Update(ids, populate, s => (default(TType) != null) ? default(TType) : new TType());
        }

        public void Update<TType>(IEnumerable<string> ids, Action<TType, string> populate, Func<string,TType> create) where TType : TElementType, IDataItem
        {
            List<string> newIDs = ids.ToList();
            foreach (TType item in this.OfType<TType>().ToArray())
            {
                // For example, with items a and b and ids b and c, b is repopulated, a is removed,
                // and c is created, populated and added. Items not of TType are left alone.
                var newID = newIDs.Where(s => s == item.ID).FirstOrDefault();
                if (newID != null)
                {
                    populate(item, newID);
                    newIDs.Remove(newID);
                }
                else
                {
                    this.Remove(item);
                }
            }
            newIDs.ForEach(s =>
                {
                    var item = create(s);
                    populate(item, s);
                    this.Add(item);
                });
        }
    }
}

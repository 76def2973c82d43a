/*
 * Keeps an ObservableList projected from a source list in two-way sync. Changes in the source are
 * transformed and pushed into the projection, and edits to the projection are untransformed and
 * pushed back. Each write to the other list raises its own collection change, so a reentrancy
 * counter (IsUpdating) stops every push from echoing straight back. Optional add and remove
 * callbacks run as projected elements enter or leave. Extension methods build these projections
 * for FlowDocument blocks and for wrapper view models, and register their listeners with EventKey
 * objects that carry the lists they need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Windows.Documents;
namespace AlviVik.XAMLUtilities
{
	//extensions method to Transform an IObservable
	public static class TransformedListHelpers
	{
		/// <summary>
		/// Untransform for summary views; it reads a block's DataContext back as the source item.
		/// </summary>
		static Func<Block,object> TransformSection = o => o.DataContext;
		public static TransformedList<TElementType> Transform<TElementType> (this IObservableList list, Func<object, TElementType> transform, Func<TElementType, object> untransform)
		{
			return new TransformedList<TElementType>(list, transform, untransform, null, null);
		}
		
		public static TransformedList<TElementType> Transform<TElementType>(this IObservableList list, Func<object, TElementType> transform, Func<TElementType, object> untransform, Action<TransformedList<TElementType>, TElementType> add, Action<TransformedList<TElementType>, TElementType> remove)
		{
			return new TransformedList<TElementType>(list, transform, untransform, add, remove);
		}
		
		/// <summary>
		/// Projects a list of IDs onto the matching elements of elementStore; writing an element
		/// back stores its ID in the list.
		/// </summary>
		public static TransformedList<TElementType> FindByID<TElementType> (this ObservableList<string> idList, IEnumerable<TElementType> elementStore) where TElementType : IDataItem
		{
			return
			Transform(idList,
			          o => elementStore.FindByID((string)o),
			          element => element.ID);
		}
		
		/// <summary>
		/// Builds a Section whose child blocks mirror the list, one summary block per item; every
		/// item must implement ICreateSummary.
		/// </summary>
		public static Block GetSummaryBlock(this IObservableList list, SummaryOptions options)
		{
			var section = new Section() { DataContext = list };
			section.SetBlockContents(list.Transform(o=>((ICreateSummary)o).GetSummaryBlock(options), TransformSection));
			return section;
		}
		
		public static Block GetView(this IObservableList list, Func<object, Block> transform)
		{
			var section = new Section();
			// Each block that is produced gets its item as DataContext, and the untransform reads
			// that value back; a null block is passed through without it.
			section.SetBlockContents(list.Transform
			                            (o => {var block = transform(o); if (block != null) block.SetValue(Section.DataContextProperty, o); return block;}, 
			                             o => o.GetValue(Section.DataContextProperty)));
			section.BindIsVisible(list, "Count");
			return section;
		}
		public static TransformedList<TElementType> GetViewModel<TElementType> (this IObservableList list, object owner) where TElementType : IWrapperViewModel
		{
			return list.GetViewModel<TElementType>(owner, (TElementType a) => {});
		}
		
		public static TransformedList<TElementType> GetViewModel<TElementType> (this IObservableList list, object owner, Action<TElementType> add) where TElementType : IWrapperViewModel
		{
			// Default factory that builds TElementType by reflection, through its constructor
			// taking the source element.
			return list.GetViewModel<TElementType>(owner, sourceElement => (TElementType)Activator.CreateInstance(typeof(TElementType), sourceElement), add);
		}
		
		public static TransformedList<TElementType> GetViewModel<TElementType> (this IObservableList list, object owner, Func<object, TElementType> create) where TElementType : IWrapperViewModel
		{
			return list.GetViewModel<TElementType>(owner, create, a => {});
		}
		
		public static TransformedList<TElementType> GetViewModel<TElementType> (this IObservableList list, object owner, Func<object, TElementType> create, Action<TElementType> add) where TElementType : IWrapperViewModel
		{
			// to avoid having event handlers on the object make memory leaks
			object listenerKey = new object();
			
			var viewList = list.Transform
			(create,
			 element => element.Model,
			 (transformedList, viewModel) =>
			 {
				// On add, the view model is tied to the projection and the owner and starts
				// listening for Model changes. The caller's callback runs last, so it sees a fully
				// wired view model.
				var listedObject = viewModel as IListedObject;
				if (listedObject != null) listedObject.ParentList = transformedList;
				viewModel.Owner = owner;
				//since we are getting an event for the Model, it might have changed, so notify the targetList
				viewModel.AddPropertyChangedListener
				(
				new EventKey(true, new object[] { transformedList, listenerKey }),
				"Model",
				GetModelViewItemModelChangedListener<TElementType>());
				add(viewModel);
			}, 
			(transformedList, viewModel) =>
			{
				// On remove, the same wiring is undone, with the EventKey rebuilt from the same
				// list and key objects that were used at add.
				viewModel.Owner = null;
				var listedObject = viewModel as IListedObject;
				if (listedObject != null) listedObject.ParentList = null;
				viewModel.RemovePropertyChangedListener(
				new EventKey(true, new object[] { transformedList, listenerKey }),
				"Model");
			}
			);
			return viewList;
		}
		
		//handler registered with WeakEventHandler to avoid memory leaks
		static EventListenerHandler<System.ComponentModel.PropertyChangedEventArgs> GetModelViewItemModelChangedListener<TElementType> () where TElementType : IWrapperViewModel
		{
			return (sender, key, e) =>
			{
				// The key's first value is the projection. The refresh is skipped while the
				// projection is pushing changes itself, so it does not run inside an update in
				// progress; otherwise the view model is refreshed as an item of that same list.
				var transformedList = key.GetValue<TransformedList<TElementType>>(0);
				if (!transformedList.IsUpdating)
					key.GetValue<IObservableList>(0).RefreshItem(sender);
			};
		}
	}
	
	public class TransformedList<TElementType> : ObservableList<TElementType>, ITransformedList
	{
		
		public IObservableList SourceList { get; set; }
		public Func<object, TElementType> Transform { get; set; }
		public Func<TElementType, object> Untransform { get; set; }
		public Action<TransformedList<TElementType>, TElementType> ToAdd { get; set; }
		public Action<TransformedList<TElementType>, TElementType> ToRemove { get; set; }
		/// <summary>
		/// Uses a counter rather than a flag, so nested updates clear it only when the outermost
		/// one finishes; for example, two nested Update calls take it 0→1→2→1→0.
		/// </summary>
		public bool IsUpdating { get { return updating > 0; } set { if (value) updating++; else updating--; } }
		int updating = 0;
		
		public TransformedList (IObservableList sourceList, Func<object, TElementType> transform, Func<TElementType, object> untransform, Action<TransformedList<TElementType>, TElementType> add, Action<TransformedList<TElementType>, TElementType> remove)
		{
			SourceList = sourceList;
			Transform = transform;
			Untransform = untransform;
			ToAdd = add;
			ToRemove = remove;
			// Subscribes to the source with itself as the key value; the static handler gets the
			// list back from the key.
			sourceList.AddCollectionChangedListener
			(new EventKey(true, new object[] { this }), 
			 SourceCollectionChanged);
			//initialize
			SourceCollectionChanged(sourceList, new EventKey(true, new object[] { this }), new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
		
		/// <summary>
		/// With skipIfInUpdate, the action is dropped entirely while another update is running. The
		/// finally keeps the counter balanced even when the action throws.
		/// </summary>
		void Update (bool skipIfInUpdate, Action action)
		{
			if (skipIfInUpdate && IsUpdating) return;
			IsUpdating = true;
			try
			{
				action();
			}
			finally
			{
				IsUpdating = false;
			}
		}
		
		/// <summary>
		/// A static handler, so the subscribed delegate holds no target object; the target list
		/// comes from the key instead.
		/// </summary>
		static void SourceCollectionChanged (object sender, EventKey key, NotifyCollectionChangedEventArgs e)
		{
			var targetList = key.GetValue<TransformedList<TElementType>>(0);
			
			targetList.PushChange(e, 
			                      targetList.SourceList, targetList, 
			                      targetList.ReplaceElement,
			                      targetList.Transform,
			                      targetList.Untransform);
		}
		
		/// <summary>
		/// Works in both directions: source to projection for source events, and projection to
		/// source for local edits, with transform and untransform swapped.
		/// </summary>
		void PushChange<TSourceElement, TTargetElement> 
		(NotifyCollectionChangedEventArgs e, 
		 IObservableList source, IObservableList target, 
		 Action<TSourceElement, int> replace,
		 Func<TSourceElement, TTargetElement> transform, 
		 Func<TTargetElement, TSourceElement> untransform)
		{
			
			Update(true, () =>
			       {
				int i;
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						for (i = 0; i < e.NewItems.Count; i++)
						{
							// Each new item is read from the source at its final index and
							// inserted at that same index; for example, two items added at index 3
							// insert source[3] and source[4] at target positions 3 and 4.
							// PadAndInsert is used because the target may be shorter than that
							// index.
							target.PadAndInsert(i + e.NewStartingIndex, transform((TSourceElement)source[i + e.NewStartingIndex]));
						}
						break;
					case NotifyCollectionChangedAction.Remove:
						for (i = 0; i < e.OldItems.Count; i++)
						{
							// The count check skips positions beyond the end of the target.
							if (target.Count > e.OldStartingIndex + i)
								target.RemoveAt(e.OldStartingIndex + i);
						}
						break;
					case NotifyCollectionChangedAction.Replace:
						// Handles only the first new item and finds its current position in the
						// source by IndexOf.
						replace((TSourceElement)e.NewItems[0], source.IndexOf(e.NewItems[0]));
						break;
					case NotifyCollectionChangedAction.Reset:
						// Rebuilds the whole target by transforming each source element in order.
						target.Clear();
						foreach (TSourceElement sourceElement in source)
							target.Add(transform(sourceElement));
						break;
				}
			});
		}
		
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// Runs the callbacks with the counter forced up, so any pushes they trigger are
			// skipped.
			Update(false, () =>
			       {
				// A Replace with an equal item counts as neither a remove nor an add, so setting
				// the same element again fires no callbacks.
				var replaced = e.Action == NotifyCollectionChangedAction.Replace && !Equals(e.OldItems[0], e.NewItems[0]);
				if (e.Action == NotifyCollectionChangedAction.Remove || replaced)
				{
					if (ToRemove != null)
					{
						foreach (TElementType element in e.OldItems)
							if (element != null) ToRemove(this, element);
					}
				}
				if (e.Action == NotifyCollectionChangedAction.Add || replaced)
				{
					if (ToAdd != null)
					{
						foreach (TElementType element in e.NewItems)
							if (element != null) ToAdd(this, element);
					}
				}
			});
			base.OnCollectionChanged(e);
			// When this change came from the source, the counter is already raised and this push
			// back is skipped, which breaks the echo loop.
			PushChange(e, this, SourceList, this.ReplaceSourceElement, Untransform, Transform);
		}
		
		protected virtual void ReplaceSourceElement(TElementType element, int index)
		{
			IList sourceList = SourceList;
			if (Untransform != null)
			{
				// Writes to the source only when the untransformed element is a different
				// reference; with no Untransform, the source is left unchanged.
				object sourceElement = Untransform(element);
				if (sourceElement != sourceList[index])
					(sourceList)[index] = sourceElement;
			}
		}
		
		protected virtual void ReplaceElement(object element, int index)
		{
			// Overwrites the projected slot with a fresh transform of the source element.
			this[index] = Transform(element);
		}
	}

}

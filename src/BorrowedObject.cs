/*
 * Keeps its own clone of an owned object and refreshes that clone whenever the original raises
 * PropertyChanged. The constructor clones the original, makes itself the clone's owner, and
 * registers a weak listener whose key holds this instance and the original. The static handler
 * gets the instance back from the key and queues a re-clone on the main window's dispatcher. Two
 * timestamps keep more than one refresh from being queued at a time.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace AlviVik.XAMLUtilities
{
    public class BorrowedObject<TObjectType> : BaseOwnedObject where TObjectType : IOwnedObject
    {
        public BorrowedObject(TObjectType original)
        {
            CopiedObject = (TObjectType)ListHelpers.Clone(original, null);
            CopiedObject.Owner = this;
            lastUpdated = DateTime.Now;
            WeakEventHelpers.AddPropertyChangedListener((INotifyPropertyChanged)original, new EventKey(true, this, original), string.Empty,
                OriginalObject_PropertyChanged);
        }

        static void OriginalObject_PropertyChanged(object sender, EventKey key, System.ComponentModel.PropertyChangedEventArgs e)
        {
            BorrowedObject<TObjectType> me = key.GetValue<BorrowedObject<TObjectType>>(0);
            // A change recorded after the last refresh means a refresh is still queued, so later
            // changes are picked up by that refresh instead of queuing another. The first change
            // always passes, because lastChanged starts at DateTime.MinValue.
            if (me.lastUpdated < me.lastChanged)
                return;
            me.lastChanged = DateTime.Now;
            // The clone into the existing copy runs later on the dispatcher thread and reads the
            // original as it is at that moment, not as it was when the event fired.
            System.Windows.Application.Current.MainWindow.Dispatcher.BeginInvoke((Action)delegate()
            {
                ListHelpers.Clone(sender, me.CopiedObject);
                me.lastUpdated = DateTime.Now;
            });
        }

        DateTime lastUpdated;
        DateTime lastChanged;

        [OwnedObject(Weak = true)]
        public TObjectType CopiedObject { 
            get { return CopiedObjectProperty.GetPropertyValue<TObjectType>(this, ref _CopiedObject); } 
            private set { CopiedObjectProperty.UpdatePropertyValue(this, ref _CopiedObject, value); }
        }
        private TObjectType _CopiedObject;
        public static PropertyUpdatePropertyData CopiedObjectProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(BorrowedObject<TObjectType>), "CopiedObject");
    }
}

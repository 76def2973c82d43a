using System;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
  public static class ValueHelpers
  {
    /// <summary>
    /// Updates a property's value in a strongly typed fashion.
    /// </summary>
    /// <typeparam name="TOwnerType">The type that owns this object.</typeparam>
    /// <typeparam name="TValueType">The type of the property</typeparam>
    /// <param name="self">The local object in which the property is being updated.</param>
    /// <param name="propertyName">The property name.</param>
    /// <param name="currentValue">The current value of the property storage.</param>
    /// <param name="newValue">The new value of the property storage.</param>
    /// <returns>true if updated otherwise false.</returns>
    public static bool UpdatePropertyValue<TOwnerType, TValueType>(this IHasDataSource self, string propertyName, ref TValueType currentValue, TValueType newValue)
    {
      // The entry is looked up on TOwnerType rather than on the runtime type, so a subclass
      // updating a property declared on a base class finds the base's entry.
      return PropertyUpdateData.GetPropertyUpdateData(typeof(TOwnerType), propertyName).UpdatePropertyValue(self, ref currentValue, newValue);
    }

    /// <summary>
    /// Updates a property's value, the property being looked up on the type of the local object.
    /// </summary>
    public static bool UpdatePropertyValue<TValueType>(this IHasDataSource self, string propertyName, ref TValueType currentValue, TValueType newValue)
    {
      // The entry is looked up on the runtime type of self.
      return PropertyUpdateData.GetPropertyUpdateData(self.GetType(), propertyName).UpdatePropertyValue(self, ref currentValue, newValue);
    }

    public static IDisposable BoundTo<TViewType>(this TViewType viewObject, PropertyUpdatePropertyData viewProperty, INotifyPropertyChanged sourceObject, PropertyUpdatePropertyData sourceProperty)
      where TViewType : INotifyPropertyChanged
    {
      // Key layout: 0 is the property read, 1 the property written, 2 the object read (the one
      // listened to), 3 the object written. The view key swaps the roles, so a change on either
      // side is pushed to the other.
      var sourceKey = new EventKey(true, sourceProperty, viewProperty, sourceObject, viewObject);
      var viewKey = new EventKey(true, viewProperty, sourceProperty, viewObject, sourceObject);

      WeakEventHelpers.AddPropertyChangedListener(sourceObject, sourceKey, sourceProperty.PropertyName, BoundPropertyChanged);
      WeakEventHelpers.AddPropertyChangedListener(viewObject, viewKey, viewProperty.PropertyName, BoundPropertyChanged);
      // The view starts out with the source's current value.
      PushValue(sourceProperty, sourceObject, viewProperty, viewObject);

      return new Disposable(() =>
      {
        // Index 2 of each key is the object that key listens on.
        var actualSourceObject = sourceKey.GetValue<INotifyPropertyChanged>(2);
        var actualViewObject = viewKey.GetValue<INotifyPropertyChanged>(2);

        WeakEventHelpers.RemovePropertyChangedListener(actualSourceObject, sourceKey, sourceProperty.PropertyName);
        WeakEventHelpers.RemovePropertyChangedListener(actualViewObject, viewKey, viewProperty.PropertyName);
      });
    }

    private static void BoundPropertyChanged(object sender, EventKey key, PropertyChangedEventArgs e)
    {
      var sourceProperty = key.GetValue<PropertyUpdatePropertyData>(0);
      var viewProperty = key.GetValue<PropertyUpdatePropertyData>(1);
      var sourceObject = key.GetValue<INotifyPropertyChanged>(2);
      var viewObject = key.GetValue<INotifyPropertyChanged>(3);

      PushValue(sourceProperty, sourceObject, viewProperty, viewObject);

    }

    /// <summary>
    /// Copies the value through reflection, with no conversion between the two property types.
    /// </summary>
    private static void PushValue(PropertyUpdatePropertyData sourceProperty, INotifyPropertyChanged sourceObject, PropertyUpdatePropertyData targetProperty, INotifyPropertyChanged targetObject)
    {
      var value = sourceProperty.Property.GetValue(sourceObject, null);
      targetProperty.Property.SetValue(targetObject, value, null);
    }
  }
}

/*
 * Builds composite keys from several values, each kept through a ToWeakReference wrapper, and a
 * comparer that forwards equality and hashing to delegates. An EventKey's hash is fixed at
 * construction from the original values. Equals, GetValue and IsAlive look through any
 * IWeakReference wrapper to the current targets. So a key whose targets are collected stops
 * matching live keys and reports IsAlive as false.
 */
using System;
using System.Collections.Generic;

namespace AlviVik.XAMLUtilities
{
  /// <summary>
  /// The public fields named Equals and GetHashCode hide the object methods of the same names; both
  /// interface implementations call these delegates, and the non-generic ones first cast their
  /// object arguments to TValueType.
  /// </summary>
  public class DelegateEqualityComparer<TValueType> : IEqualityComparer<TValueType>, System.Collections.IEqualityComparer
  {
    public DelegateEqualityComparer(Func<TValueType, TValueType, bool> equals, Func<TValueType, int> getHashCode)
    {
      Equals = equals;
      GetHashCode = getHashCode;
    }

    public Func<TValueType, TValueType, bool> Equals;
    bool IEqualityComparer<TValueType>.Equals(TValueType x, TValueType y)
    {
      return Equals(x, y);
    }

    public Func<TValueType, int> GetHashCode;
    int IEqualityComparer<TValueType>.GetHashCode(TValueType obj)
    {
      return GetHashCode(obj);
    }

    bool System.Collections.IEqualityComparer.Equals(object x, object y)
    {
      return Equals((TValueType)x, (TValueType)y);
    }

    int System.Collections.IEqualityComparer.GetHashCode(object obj)
    {
      return GetHashCode((TValueType)obj);
    }
  }

  public class EventKey
  {
    protected object[] Values { get; set; }
    public bool Weak { get; set; }

    /// <summary>
    /// Starts at -1 and XORs in each value's hash code; for hashes 3 and 5 that gives -1 ^ 3 ^ 5 =
    /// -7. XOR ignores order, so the same values in another order hash alike, although Equals
    /// compares position by position.
    /// </summary>
    int hashCode = -1;

    public EventKey(bool weak, params object[] values)
    {
      Values = values;
      Weak = weak;
      // Every value must be non-null because GetHashCode is called on each one; the hash is taken
      // before the value is replaced, so it stays fixed even after a weakly held target is
      // collected.
      for (int i = 0; i < values.Length; i++)
      {
        hashCode ^= values[i].GetHashCode();
        values[i] = values[i].ToWeakReference();
      }
    }

    public bool IsAlive
    {
      get
      {
        for (int i = 0; i < Values.Length; i++)
        {
          // Any position that resolves to null makes the whole key report not alive.
          if (GetValue<object>(i) == null)
          {
            return false;
          }
        }
        return true;
      }
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj))
      {
        return true;
      }
      EventKey key = obj as EventKey;
      if (key == null)
      {
        return false;
      }
      if (key.Values.Length != Values.Length)
      {
        return false;
      }
      for (int i = 0; i < key.Values.Length; i++)
      {
        // Compares the unwrapped targets with Object.Equals, so a collected target reads as null
        // at its position.
        if (!Object.Equals(key.GetValue<object>(i), GetValue<object>(i)))
        {
          return false;
        }
      }
      return true;
    }

    public override int GetHashCode()
    {
      return hashCode;
    }

    public TTargetType GetValue<TTargetType>(int i)
    {
      // Casts directly and throws on a wrong type, where GetValueOrNull uses "as" and returns null
      // instead.
      IWeakReference weakReference = Values[i] as IWeakReference;
      if (weakReference != null)
      {
        return (TTargetType)weakReference.Target;
      }
      return (TTargetType)Values[i];
    }

    public TTargetType GetValueOrNull<TTargetType>(int i) where TTargetType : class
    {
      IWeakReference weakReference = Values[i] as IWeakReference;
      if (weakReference != null)
      {
        return weakReference.Target as TTargetType;
      }
      return Values[i] as TTargetType;
    }
  }
}

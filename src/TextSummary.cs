/*
 * Collects WPF inlines as summary lines, along with the objects and collections whose changes
 * should invalidate them, then joins the lines into one span. GetSummary hands the gathered listen
 * lists to a SummarySpan, which subscribes to every PropertyChanged and CollectionChanged event
 * through weak listeners. The first event from any of them makes the span drop all its
 * subscriptions. It then invalidates, on the dispatcher, the model property named in the
 * constructor. Lines and listen targets must be added before GetSummary is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.ComponentModel;

namespace AlviVik.XAMLUtilities
{
  public class TextSummary : NotifyPropertyChangedBase
  {
    /// <summary>
    /// Owns the subscriptions for one summary. Setting Things to null marks it as torn down, so
    /// later Dispose calls do nothing.
    /// </summary>
    class SummarySpan : Span, IDisposable
    {
      public SummarySpan(INotifyPropertyChanged model, PropertyUpdatePropertyData property, List<INotifyPropertyChanged> things, List<INotifyCollectionChanged> collections)
      {
        this.Things = things;
        this.Collections = collections;
        this.Model = model;
        this.Property = property;
      }

      public List<INotifyCollectionChanged> Collections
      {
        get;
        private set;
      }

      public List<INotifyPropertyChanged> Things
      {
        get;
        private set;
      }

      /// <summary>
      /// The finalizer only posts Dispose(false) to the dispatcher, which removes the listeners but
      /// skips the property invalidation.
      /// </summary>
      ~SummarySpan()
      {
        this.Dispatcher.BeginInvoke(new Action<bool>(Dispose), false);
      }

      public void Dispose()
      {
        Dispose(true);
      }

      public INotifyPropertyChanged Model
      {
        get;
        set;
      }

      public PropertyUpdatePropertyData Property
      {
        get;
        set;
      }

      public void Dispose(bool disposing)
      {
        if (Things != null)
        {
          lock (Things)
          {
            if (Things != null)
            {
              // Built from the same parts as the keys in Start, so it matches the listeners
              // registered there.
              var key = new EventKey(true, this);

              foreach (var thing in Things)
              {
                WeakEventHelpers.RemovePropertyChangedListener(thing, key, String.Empty);
              }
              foreach (var thing in Collections)
              {
                WeakEventHelpers.RemoveCollectionChangedListener(thing, key);
              }
              Things = null;

              // Only an explicit Dispose invalidates the property, whether it comes from an event
              // handler or a caller; the finalizer path passes false.
              if (disposing)
              {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                  Property.InvalidateProperty(Model.GetDataSource());
                }), DispatcherPriority.Send);
              }
            }
          }
        }
      }

      /// <summary>
      /// The handler holds the span only through a WeakReference, so the subscription does not keep
      /// the span alive; if the span has already been collected, the event is ignored.
      /// </summary>
      static EventListenerHandler<PropertyChangedEventArgs> DisposeHandler(SummarySpan span)
      {
        var weak = new WeakReference(span);
        return delegate(object sender, EventKey key, PropertyChangedEventArgs args)
        {
          SummarySpan target = weak.Target as SummarySpan;
          if (target != null)
          {
            target.Dispose();
          }
        };
      }
      internal Inline Start()
      {
        foreach (var thing in Things)
        {
          // An empty property name means a change to any property of the object disposes the span.
          WeakEventHelpers.AddPropertyChangedListener(thing, new EventKey(true, this), String.Empty, DisposeHandler(this));
        }
        foreach (var thing in Collections)
        {
          WeakEventHelpers.AddCollectionChangedListener(thing, new EventKey(true, this), DisposeCollectionHandler(this));
        }
        return this;
      }

      private EventListenerHandler<NotifyCollectionChangedEventArgs> DisposeCollectionHandler(SummarySpan summarySpan)
      {
        var weak = new WeakReference(summarySpan);
        return delegate(object sender, EventKey key, NotifyCollectionChangedEventArgs args)
        {
          SummarySpan target = weak.Target as SummarySpan;
          if (target != null)
          {
            target.Dispose();
          }
        };
      }
    }

    public TextSummary(INotifyPropertyChanged model, string propertyName)
    {
      Model = model;
      Property = PropertyUpdateData.GetPropertyUpdateData(model.GetType(), propertyName);
    }

    public INotifyPropertyChanged Model
    {
      get;
      set;
    }

    public PropertyUpdatePropertyData Property
    {
      get;
      set;
    }
    List<Inline> lines = new List<Inline>();
    List<INotifyCollectionChanged> collections = new List<INotifyCollectionChanged>();
    List<INotifyPropertyChanged> thingsToListenTo = new List<INotifyPropertyChanged>();


    public Inline AddSeparatedLine(params Inline[] inlines)
    {
      return AddSeparatedLine("; ", inlines);
    }

    public Inline AddSeparatedLine(string separator, params Inline[] inlines)
    {
      // The separator is passed as a factory, so JoinEntries can build a new Run wherever one is
      // needed; a WPF inline can sit in only one parent.
      var line = FormattingHelpers.JoinEntries(() => separator.ToRun(), inlines);
      AddLine(line);
      return line;
    }

    public Inline AddSeparatedLine(string header, string separator, params Inline[] inlines)
    {
      // The returned inline is the joined entries without the header, while the header-wrapped
      // version is what gets added as a line.
      var line = FormattingHelpers.JoinEntries(() => separator.ToRun(), inlines);
      AddLine(FormattingHelpers.Header(header, line));
      return line;
    }


    public void AddLine(Inline inline)
    {
      lines.Add(inline);
    }


    public void ListenTo(INotifyPropertyChanged item)
    {
      thingsToListenTo.Add(item);
      // When the item is an IObjectReference, the object it refers to is listened to as well,
      // recursively.
      var objectReference = item as IObjectReference;
      if (objectReference != null)
      {
        var target = objectReference.ReferencedObject as INotifyPropertyChanged;
        if(target != null)
        {
          this.ListenTo(target);
        }
      }
    }

    public void ListenToCollection(INotifyCollectionChanged collection)
    {
      collections.Add(collection);
      // Only items present now are subscribed; elements added later are covered by the
      // collection's own CollectionChanged event, which disposes the span.
      var validThings = (collection as IEnumerable).OfType<INotifyPropertyChanged>();
      foreach (var thing in validThings)
      {
        this.ListenTo(thing);
      }
    }

    public Inline GetSummary()
    {
      // JoinLines may yield null, in which case the span stays empty but still listens.
      var result = lines.ToArray().JoinLines();


      var span = new SummarySpan(Model, Property, thingsToListenTo, collections);
      if (result != null)
      {
        span.Inlines.Add(result);
      }
      // The span now owns this list and the field is set to null, so ListenTo calls belong before
      // GetSummary.
      thingsToListenTo = null;
      return span.Start();
    }

  }
}

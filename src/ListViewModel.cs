/*
 * Backs a WPF list or grid with a view-model. ListViewModel wraps a collection held as Model,
 * exposes a collection view over it and add, delete, edit and reset commands, and builds a fresh
 * ItemsControl on each read of View. Replacing the model drops the cached collection view and
 * repoints both original commands at the new list. GridViewModel adds a GridView factory and
 * attaches a GridViewSettings to each GridView it builds. GridViewSettings mirrors the grid's
 * columns as GridViewColumnSettings, keeps column order as a space-separated string of original
 * positions, and has each column setting sync its width and sort direction with its
 * GridViewColumn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Collections;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using AlviVik.XAMLUtilities;
using System.Xml.Serialization;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlviVik.XAMLUtilities
{
  /// <summary>
  /// Enumerating an instance walks the collection view, not Model directly, so items come in the
  /// view's sorted and filtered order.
  /// </summary>
  public class ListViewModel : BaseHaveState, ICanReset, ISupportInfo, IOwnedObject, INotifyPropertyChanged, INamedObject, IEnumerable<object>
  {
    private Brush background = Brushes.Transparent;
    private bool enableVirtualization = true;
    private ScrollBarVisibility horizontalScrollBarVisibility = ScrollBarVisibility.Auto;
    private ItemsPanelTemplate _ItemsPanel;
    public static PropertyUpdatePropertyData ItemsPanelProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "ItemsPanel");
    public ItemsPanelTemplate ItemsPanel { get => ItemsPanelProperty.GetPropertyValue(this, ref _ItemsPanel); set => ItemsPanelProperty.UpdatePropertyValue(this, ref _ItemsPanel, value); }
    public Brush Background { get => background; set => this.UpdatePropertyValue("Background", ref background, value); }
    private string name;
    [NameObject]
    public string Name { get => name; set => this.UpdatePropertyValue("Name", ref name, value); }
    /// <summary>
    /// Null means the collection view has not been built yet; ListViewInitialized tests this field
    /// directly, so the check does not go through the ListView getter.
    /// </summary>
    private ICollectionView _ListView;
    public static PropertyUpdatePropertyData ListViewProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "ListView");
    [Lazy, DependentProperty(nameof(ListViewInitialized))]
    public ICollectionView ListView { get => ListViewProperty.GetPropertyValue(this, ref _ListView); set => ListViewProperty.UpdatePropertyValue(this, ref _ListView, value); }
    /// <summary>
    /// The WPF default view is shared for a given source collection, so sorting or filtering
    /// applied here also shows in other controls that bind to the same collection without their own
    /// view.
    /// </summary>
    public virtual ICollectionView CreateListView() { return CollectionViewSource.GetDefaultView(Model); }
    public bool ListViewInitialized { get { return (_ListView != null); } }

    /// <summary>
    /// Chains through the other constructors, leaving both the name and Model null.
    /// </summary>
    public ListViewModel()
      : this((string)null) {
    }

    public ListViewModel(string name)
      : this(name, null) {
    }
    
    /// <summary>
    /// Sets Model and ViewCreator through the items constructor first, then copies the name into
    /// both ViewID and Name.
    /// </summary>
    public ListViewModel(string name, System.Collections.IEnumerable list)
      : this(list) {
      ViewID = name;
      Name = name;
    }

    /// <summary>
    /// ViewCreator takes the static DefaultViewCreator's value at construction, so a later change
    /// to the static does not reach instances that already exist.
    /// </summary>
    public ListViewModel(System.Collections.IEnumerable items) {
      Model = items;
      ViewCreator = DefaultViewCreator;
    }

    /// <summary>
    /// Any add or remove can move Count to or from zero, so SameAfterReset, which depends on Count,
    /// is invalidated instead of recomputed here.
    /// </summary>
    protected void Model_CollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      SameAfterResetProperty.InvalidateProperty(this);
    }
    /// <summary>
    /// Clearing ListView makes the next read build a view over the new model. Model as IList gives
    /// null when the model is only an IEnumerable, which leaves both commands without a list.
    /// </summary>
    protected override void OnModelChanged(object oldValue)
    {
      base.OnModelChanged(oldValue);
      ListView = null;
      OriginalDeleteCommand.List = Model as IList;
      OriginalAddCommand.List = Model as IList;
    }

    private bool allowAdd = true;
    public bool AllowAdd { get => allowAdd; set => this.UpdatePropertyValue("AllowAdd", ref allowAdd, value); }
    private bool allowRemove = true;
    public bool AllowRemove { get => allowRemove; set => this.UpdatePropertyValue("AllowRemove", ref allowRemove, value); }

    private bool allowDrop;
    public bool AllowDrop { get => allowDrop; set => this.UpdatePropertyValue("AllowDrop", ref allowDrop, value); }

    private bool allowDrag;
    public bool AllowDrag { get => allowDrag; set => this.UpdatePropertyValue("AllowDrag", ref allowDrag, value); }

    public bool EnableVirtualization { get => enableVirtualization; set => this.UpdatePropertyValue("EnableVirtualization", ref enableVirtualization, value); }

    /// <summary>
    /// Forwards to OriginalDeleteCommand, not DeleteCommand. If DeleteCommand is replaced, this
    /// flag no longer affects the command in use, and the property raises no change of its own.
    /// </summary>
    public bool PromptForDelete { get => OriginalDeleteCommand.Prompt; set => OriginalDeleteCommand.Prompt = value; }

    private string displayMemberPath;
    public string DisplayMemberPath { get => displayMemberPath; set => this.UpdatePropertyValue("DisplayMemberPath", ref displayMemberPath, value); }

    private StyleSelector itemContainerStyleSelector;
    public StyleSelector ItemContainerStyleSelector { get => itemContainerStyleSelector; set => this.UpdatePropertyValue("ItemContainerStyleSelector", ref itemContainerStyleSelector, value); }

    private Func<ItemsControl> viewCreator;
    [DependentProperty(nameof(View))]
    public Func<ItemsControl> ViewCreator { get => viewCreator; set => this.UpdatePropertyValue("ViewCreator", ref viewCreator, value); }
    /// <summary>
    /// Shared by every instance constructed after it is set. Replace it before creating models to
    /// change their default control type.
    /// </summary>
    public static Func<ItemsControl> DefaultViewCreator { get; set; } = () => new ControlItemsControl();

    public ScrollBarVisibility HorizontalScrollBarVisibility { get => horizontalScrollBarVisibility; set => this.UpdatePropertyValue("HorizontalScrollBarVisibility", ref horizontalScrollBarVisibility, value); }

    /// <summary>
    /// Created on first read through the setter rather than the field, so the same update path runs
    /// as for an explicit assignment.
    /// </summary>
    private ObservableList<object> commands;

    [OwnedList]
    public ObservableList<object> Commands { get { if (commands == null) Commands = new ObservableList<object>(); return commands; } set => this.UpdatePropertyValue("Commands", ref commands, value); }

    /// <summary>
    /// Kept apart from DeleteCommand so that a replacement DeleteCommand does not stop
    /// OnModelChanged and PromptForDelete from reaching the built-in command.
    /// </summary>
    private DeleteCommand _OriginalDeleteCommand;
    public static PropertyUpdatePropertyData OriginalDeleteCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "OriginalDeleteCommand");
    [Lazy, OwnedObject]
    public DeleteCommand OriginalDeleteCommand { get => OriginalDeleteCommandProperty.GetPropertyValue(this, ref _OriginalDeleteCommand); set => OriginalDeleteCommandProperty.UpdatePropertyValue(this, ref _OriginalDeleteCommand, value); }

    private INamedCommand _DeleteCommand;
    public static PropertyUpdatePropertyData DeleteCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "DeleteCommand");
    [Lazy, CallOnChangedMethod, OwnedObject(Weak = true), DependentProperty(nameof(DeleteCommandView))]
    public INamedCommand DeleteCommand { get => DeleteCommandProperty.GetPropertyValue(this, ref _DeleteCommand); set => DeleteCommandProperty.UpdatePropertyValue(this, ref _DeleteCommand, value); }
    /// <summary>
    /// The view wraps whichever command existed when it was built, so clearing it lets a view over
    /// the new command replace the stale one.
    /// </summary>
    protected void OnDeleteCommandChanged()
    {
      DeleteCommandView = null;
    }
    /// <summary>
    /// By default the delete command is the original built-in command.
    /// </summary>
    protected INamedCommand CreateDeleteCommand()
    {
      return OriginalDeleteCommand;
    }

    private CommandView _DeleteCommandView;
    public static PropertyUpdatePropertyData DeleteCommandViewProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "DeleteCommandView");
    [Lazy, OwnedObject]
    public CommandView DeleteCommandView { get => DeleteCommandViewProperty.GetPropertyValue(this, ref _DeleteCommandView); set => DeleteCommandViewProperty.UpdatePropertyValue(this, ref _DeleteCommandView, value); }

    /// <summary>
    /// Only the delete view sets UseOwnerStateParameter; the add view is built without it.
    /// </summary>
    protected CommandView CreateDeleteCommandView()
    {
      return new CommandView(DeleteCommand) { UseOwnerStateParameter = true };
    }

    private AddCommand _OriginalAddCommand;
    public static PropertyUpdatePropertyData OriginalAddCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "OriginalAddCommand");
    [Lazy]
    public AddCommand OriginalAddCommand { get => OriginalAddCommandProperty.GetPropertyValue(this, ref _OriginalAddCommand); set => OriginalAddCommandProperty.UpdatePropertyValue(this, ref _OriginalAddCommand, value); }

    private ITransactionCommand _AddCommand;
    public static PropertyUpdatePropertyData AddCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "AddCommand");
    [Lazy, OwnedObject(Weak = true), CallOnChangedMethod, DependentProperty(nameof(AddCommandView))]
    public ITransactionCommand AddCommand { get => AddCommandProperty.GetPropertyValue(this, ref _AddCommand); set => AddCommandProperty.UpdatePropertyValue(this, ref _AddCommand, value); }
    /// <summary>
    /// Same pattern as the delete command: clearing the view lets it be rebuilt around the new add
    /// command.
    /// </summary>
    protected void OnAddCommandChanged()
    {
      AddCommandView = null;
    }
    protected ITransactionCommand CreateAddCommand()
    {
      return OriginalAddCommand;
    }

    private CommandView _AddCommandView;
    public static PropertyUpdatePropertyData AddCommandViewProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "AddCommandView");
    [Lazy, OwnedObject]
    public CommandView AddCommandView { get => AddCommandViewProperty.GetPropertyValue(this, ref _AddCommandView); set => AddCommandViewProperty.UpdatePropertyValue(this, ref _AddCommandView, value); }

    protected CommandView CreateAddCommandView()
    {
      return new CommandView(AddCommand);
    }

    private ITransactionCommand editCommand;
    [OwnedObject]
    public ITransactionCommand EditCommand
    {
      // The default is a plain EditCommand, assigned through the setter on first read.
      get
      {
        if (editCommand == null)
          EditCommand = new EditCommand();
        return editCommand;
      }
      set => this.UpdatePropertyValue("EditCommand", ref editCommand, value);
    }

    private ITransactionCommand editCopyCommand;
    [OwnedObject]
    public ITransactionCommand EditCopyCommand
    {
      // The default copy editor is an EditCommand with CreateCopy set, named and iconed so it can
      // be told apart from the plain EditCommand.
      get
      {
        if (editCopyCommand == null)
          EditCopyCommand = new EditCommand() { CreateCopy = true, Name = "Edit a Copy", Description = "Create and edit a Copy", Icon = new IconView(StandardIconKeys.EditCopyIconKey) };
        return editCopyCommand;
      }
      set => this.UpdatePropertyValue("EditCopyCommand", ref editCopyCommand, value);
    }

    /// <summary>
    /// A resource key rather than a Style. View applies it with SetResourceReference, so the style
    /// is looked up dynamically and follows later changes to that resource.
    /// </summary>
    object styleKey = "ListViewModelStyle";
    public object StyleKey { get => styleKey; set => this.UpdatePropertyValue("StyleKey", ref styleKey, value); }
    public virtual ItemsControl View
    {
      // Every read builds a new control, so callers should read View once and keep the result. It
      // returns null when ViewCreator is null.
      get
      {
        if (ViewCreator != null)
        {
          var view = ViewCreator();
          view.MinHeight = 20;
          view.DataContext = this;
          view.SetResourceReference(FrameworkElement.StyleProperty, StyleKey);
          if (HostState)
          {
            StateManagement.SetStateHost(view, this);
          }
          // A ContextMenu sits outside the visual tree and does not inherit DataContext, so the
          // context is set on it explicitly.
          view.ContextMenu = new ContextMenu() { DataContext = this };
          view.ContextMenu.SetResourceReference(FrameworkElement.StyleProperty, "ListViewContextMenuStyle");
          return view;
        }
        return null;
      }
    }

    private ObservableList<CommandView> itemCommands;
    public ObservableList<CommandView> ItemCommands
    {
      get
      {
        if (itemCommands == null)
          ItemCommands = new ObservableList<CommandView>();
        return itemCommands;
      }
      set => this.UpdatePropertyValue("ItemCommands", ref itemCommands, value);
    }

    private ICommand defaultCommand;
    public ICommand DefaultCommand { get => defaultCommand; set => this.UpdatePropertyValue("DefaultCommand", ref defaultCommand, value); }

    /// <summary>
    /// Defaults to allowing reset.
    /// </summary>
    private bool _AllowReset = true;
    public static PropertyUpdatePropertyData AllowResetProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "AllowReset");
    public bool AllowReset { get => AllowResetProperty.GetPropertyValue(this, ref _AllowReset); set => AllowResetProperty.UpdatePropertyValue(this, ref _AllowReset, value); }

    /// <summary>
    /// Write-only shortcut that sets both flags to the same value; read AllowAdd and AllowRemove
    /// for the current state.
    /// </summary>
    public bool AllowAddAndRemove
    {
      set
      {
        AllowAdd = value;
        AllowRemove = value;
      }
    }

    CommandView _ResetCommand;
    public static PropertyUpdatePropertyData ResetCommandProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "ResetCommand");
    [Lazy, OwnedObject]
    public CommandView ResetCommand { get => ResetCommandProperty.GetPropertyValue(this, ref _ResetCommand); set => ResetCommandProperty.UpdatePropertyValue(this, ref _ResetCommand, value); }

    /// <summary>
    /// The reset command is given this object as Owner, giving it access to this instance's Reset.
    /// </summary>
    protected CommandView CreateResetCommand()
    {
      return new CommandView(new ResetCommand() { Owner = this });
    }

    /// <summary>
    /// Only an IList model is cleared; any other enumerable is left unchanged.
    /// </summary>
    public void Reset()
    {
      if (Model is IList)
        (Model as IList).Clear();
    }

    public static PropertyUpdatePropertyData SameAfterResetProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "SameAfterReset");
    /// <summary>
    /// True only for an empty IList. For example, a list of 3 items gives false and after Reset
    /// gives true, while a non-IList model gives false even when empty.
    /// </summary>
    public bool SameAfterReset
    {
      get { return (Model is IList) && (Model as IList).Count == 0; }
    }
    public string ResetDescription
    {
      get { return "Clear List"; }
    }
    string _ResetConfirmationString;
    public static PropertyUpdatePropertyData ResetConfirmationStringProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "ResetConfirmationString");
    [Lazy]
    public string ResetConfirmationString { get => ResetConfirmationStringProperty.GetPropertyValue(this, ref _ResetConfirmationString); set => ResetConfirmationStringProperty.UpdatePropertyValue(this, ref _ResetConfirmationString, value); }
    /// <summary>
    /// With Name null, string.Format inserts an empty string, giving "Are you sure you want to
    /// remove all ?".
    /// </summary>
    public string CreateResetConfirmationString()
    {
      return string.Format("Are you sure you want to remove all {0}?", Name);
    }
    object _InfoObject;
    public static PropertyUpdatePropertyData InfoObjectProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(ListViewModel), "InfoObject");
    public object InfoObject { get => InfoObjectProperty.GetPropertyValue(this, ref _InfoObject); set => InfoObjectProperty.UpdatePropertyValue(this, ref _InfoObject, value); }

    /// <summary>
    /// Computed through FormattingHelpers on each read rather than stored.
    /// </summary>
    public Inline Header { get => FormattingHelpers.GetHeader(this); }
    /// <summary>
    /// Adds a weak ListenForCollectionChanged option to the Model property data for this type.
    /// </summary>
    static ListViewModel() {
      ModelProperty.AddPropertyStores(typeof(ListViewModel), new ListenForCollectionChangedAttribute() { Weak = true });
    }

    /// <summary>
    /// Returns no items until ListView has been built, even when Model has items, and it does not
    /// force the view to be created. For example, a model of 5 items whose view was never read
    /// enumerates as 0 items.
    /// </summary>
    public IEnumerator<object> GetEnumerator()
    {
      if(ListViewInitialized)
        return ListView.Cast<object>().GetEnumerator();
      return Enumerable.Empty<object>().GetEnumerator();
    }
    IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// Shows the list as a GridView whose column order, widths and sort direction are kept in
  /// GridViewSettings and its column settings.
  /// </summary>
  public class GridViewModel : ListViewModel, ISettingsObject
  {
    private Func<GridView> _CreateGridView;
    public static PropertyUpdatePropertyData CreateGridViewProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewModel), "CreateGridView");
    [CallOnChangedMethod]
    public Func<GridView> CreateGridView { get => CreateGridViewProperty.GetPropertyValue(this, ref _CreateGridView); set => CreateGridViewProperty.UpdatePropertyValue(this, ref _CreateGridView, value); }

    string _SettingName;
    public static PropertyUpdatePropertyData SettingNameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewModel), "SettingName");
    /// <summary>
    /// SettingName routes to OnCreateGridViewChanged because the column setting names are derived
    /// from it.
    /// </summary>
    [CallOnChangedMethod(MethodName = "OnCreateGridViewChanged")]
    public string SettingName { get => SettingNameProperty.GetPropertyValue(this, ref _SettingName); set => SettingNameProperty.UpdatePropertyValue(this, ref _SettingName, value); }
    /// <summary>
    /// Needs both an existing collection view and a factory. It builds a new GridView through
    /// GetGridView and initializes it against the current ListView.
    /// </summary>
    protected void OnCreateGridViewChanged()
    {
      if (ListViewInitialized && CreateGridView!=null)
      {
        SortableListViewResources.InitializeView(GetGridView(), ListView);
      }
    }

    /// <summary>
    /// Adds OnCreateGridViewChanged as the change method of the ListView property data for this
    /// type.
    /// </summary>
    static GridViewModel()
    {
      ListViewProperty.AddPropertyStores(typeof(GridViewModel), new CallOnChangedMethodAttribute() { MethodName = "OnCreateGridViewChanged" });
    }

    public GridViewModel(System.Collections.IEnumerable items) : base(items) { }
    public GridViewModel() : base((string)null) { }
    public GridViewModel(string name) : base(name) { }
    public GridViewModel(string name, System.Collections.IEnumerable list) : base(name, list) { }

    public override ItemsControl View
    {
      // The grid is attached only when the created control is a ListView and a factory exists;
      // otherwise the base control is returned as is. Each read builds another GridView and
      // settings object.
      get
      {
        var itemsControl = base.View;
        var listView = itemsControl as ListView;
        if (listView != null && CreateGridView != null)
        {
          listView.View = GetGridView();
        }
        return itemsControl;
      }
    }

    /// <summary>
    /// Requires CreateGridView to be non-null; both callers check this first. With SettingName
    /// "Orders" the settings get "Orders.Columns".
    /// </summary>
    private GridView GetGridView()
    {
      var gridView = CreateGridView();
      gridView.SetHonoraryViewModel(new GridViewSettings() { Owner = this, SettingName = string.Format("{0}.Columns", SettingName) });
      return gridView;
    }
  }
  /// <summary>
  /// Its Model is the GridView and its Owner the GridViewModel. Columns holds one setting per grid
  /// column in attach-time order, so an index into Columns equals that column's OriginalPosition.
  /// </summary>
  public class GridViewSettings : ViewModelBase<GridView, GridViewModel>, ISettingsObject
  {
    /// <summary>
    /// The setter discards its value, and the getter derives the name from Owner, so Owner must be
    /// set before this is read.
    /// </summary>
    [XmlIgnore]
    public string SettingName { get => Owner.SettingName + ".Columns"; set { } }
    ObservableList<GridViewColumnSettings> _Columns;
    [OwnedList, Lazy]
    public ObservableList<GridViewColumnSettings> Columns { get => ColumnsProperty.GetPropertyValue(this, ref _Columns); set => ColumnsProperty.UpdatePropertyValue(this, ref _Columns, value); }
    public static PropertyUpdatePropertyData ColumnsProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewSettings), "Columns");
    /// <summary>
    /// Holds original positions in current display order. For example, "2 0 1" means the column
    /// that was third at attach time is shown first.
    /// </summary>
    string _Order;
    [SettingProperty, CallOnChangedMethod, CallUpdateMethod]
    public string Order { get => OrderProperty.GetPropertyValue(this, ref _Order); set => OrderProperty.UpdatePropertyValue(this, ref _Order, value); }
    /// <summary>
    /// updatingOrder stops Columns_CollectionChanged from rewriting Order while the columns are
    /// cleared and re-added. The rebuild is queued on the current thread's dispatcher, so the flag
    /// stays set until it runs, and finally resets it even if the rebuild throws. Tracing "2 0 1":
    /// the grid is cleared, then Columns[2], Columns[0] and Columns[1] are added back.
    /// </summary>
    protected void OnOrderChanged()
    {
      updatingOrder = true;
      Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
      {
        try
        {
          Model.Columns.Clear();
          ListHelpers.AddRange(Model.Columns, from s in Order.Split(' ') select NumberHelpers.TryParseInt32Invariant(s) into i select Columns[i].Model);
        }
        finally
        {
          updatingOrder = false;
        }
      }));
    }
    public static PropertyUpdatePropertyData OrderProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewSettings), "Order");
    /// <summary>
    /// Writes Order back through its own setter, sending the current value through the same update
    /// path as a new one.
    /// </summary>
    protected void UpdateOrder()
    {
      Order = Order;
    }

    /// <summary>
    /// For each grid column at index i it creates a setting with OriginalPosition i and a name such
    /// as "Orders.Columns.0", and attaches that setting to the column. The grid's CollectionChanged
    /// handler is added only after this setup is done.
    /// </summary>
    protected override void AttachToModel()
    {
      base.AttachToModel();
      Columns.Clear();
      ListHelpers.AddRange(Columns, Model.Columns.Select((gvc, i) =>
      {
        var columnSettings = new GridViewColumnSettings() { OriginalPosition = i, SettingName = string.Format("{0}.{1}", SettingName, i), Owner = this };
        gvc.SetHonoraryViewModel(columnSettings);
        return columnSettings;
      }));
      OrderProperty.InvalidateProperty(this);
      Model.Columns.CollectionChanged += Columns_CollectionChanged;
    }
    bool updatingOrder = false;
    /// <summary>
    /// Recomputes Order from each column's attached setting. For example, dragging the third of
    /// three columns to the front gives "2 0 1". The cast requires every column to carry a
    /// GridViewColumnSettings, which holds for columns present at attach time.
    /// </summary>
    void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (!updatingOrder)
      {
        Order = string.Join(" ", (from gvc in Model.Columns select ((GridViewColumnSettings)ViewModel.GetHonoraryViewModel(gvc)).OriginalPosition.ToString()).ToArray());
      }
    }

    /// <summary>
    /// Unhooks from oldValue rather than Model, so it still removes the handler from the grid being
    /// replaced. Clearing each setting's Model detaches it from its column.
    /// </summary>
    protected override void DetachFromModel(GridView oldValue)
    {
      foreach (var c in Columns)
      {
        c.Model = null;
      }
      oldValue.Columns.CollectionChanged -= Columns_CollectionChanged;
    }
  }
  
  /// <summary>
  /// Keeps one GridViewColumn's width and sort direction as settings. Its Owner is the
  /// GridViewSettings, whose Owner is the GridViewModel.
  /// </summary>
  public class GridViewColumnSettings : ViewModelBase<GridViewColumn, GridViewSettings>, ISettingsObject
  {
    /// <summary>
    /// Null means no stored width; OnWidthChanged then leaves the column's own width alone.
    /// </summary>
    private double? _Width;
    public static PropertyUpdatePropertyData WidthProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewColumnSettings), "Width");
    [SettingProperty, CallOnChangedMethod, CallUpdateMethod, XmlAttribute]
    public double? Width { get => WidthProperty.GetPropertyValue(this, ref _Width); set => WidthProperty.UpdatePropertyValue(this, ref _Width, value); }
    protected void UpdateWidth()
    {
      Width = Width;
    }
    /// <summary>
    /// Requires Model to be set whenever Width is non-null.
    /// </summary>
    protected void OnWidthChanged()
    {
      if (Width != null)
      {
        Model.Width = Width.Value;
      }
    }

    /// <summary>
    /// Attached property holding a BindableValue, with null as its default.
    /// </summary>
    public static readonly DependencyProperty BindableSortDirectionValueProperty = DependencyProperty.RegisterAttached("BindableSortDirectionValue",
      typeof(BindableValue), typeof(GridViewColumnSettings), new UIPropertyMetadata(null));
    // Reads the attached property
    public static BindableValue GetBindableSortDirectionValue(DependencyObject obj)
    {
      return (BindableValue)obj.GetValue(BindableSortDirectionValueProperty);
    }
    // Writes the attached property
    public static void SetBindableSortDirectionValue(DependencyObject obj, BindableValue value)
    {
      obj.SetValue(BindableSortDirectionValueProperty, value);
    }

    /// <summary>
    /// Null means no stored sort; OnSortDirectionChanged then does not sort.
    /// </summary>
    ListSortDirection? _SortDirection;
    public static PropertyUpdatePropertyData SortDirectionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewColumnSettings), "SortDirection");
    [SettingProperty, CallOnChangedMethod, CallUpdateMethod, XmlAttribute]
    public ListSortDirection? SortDirection { get => SortDirectionProperty.GetPropertyValue(this, ref _SortDirection); set => SortDirectionProperty.UpdatePropertyValue(this, ref _SortDirection, value); }
    protected void UpdateSortDirection()
    {
        SortDirection = SortDirection;
    }
    /// <summary>
    /// The comparison with the column's current direction stops a change that came from the column
    /// itself, through SortDirectionChanged, from sorting a second time. A null direction never
    /// clears an existing sort. Sorting goes through Owner.Owner.ListView, the grid model's
    /// collection view.
    /// </summary>
    protected void OnSortDirectionChanged()
    {
      if (Owner != null)
      {
        if (SortableListViewResources.GetSortDirection(Model) != SortDirection)
        {
          if (SortDirection != null)
          {
            SortableListViewResources.SortByColumn(Owner.Model, Owner.Owner.ListView, Model, SortDirection);
          }
        }
      }
    }

    /// <summary>
    /// Index of this column in GridViewSettings.Columns and the token written for it in Order.
    /// </summary>
    int _OriginalPosition;
    public static PropertyUpdatePropertyData OriginalPositionProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(GridViewColumnSettings), "OriginalPosition");
    public int OriginalPosition { get => OriginalPositionProperty.GetPropertyValue(this, ref _OriginalPosition); set => OriginalPositionProperty.UpdatePropertyValue(this, ref _OriginalPosition, value); }

    [XmlIgnore]
    public string SettingName { get; set; }
    /// <summary>
    /// Binds the column's width to this setting, and refreshes SortDirection before the watchers
    /// are added. It then watches the column's sort direction and, through a weak listener, its
    /// ActualWidth so that user resizes and sorts are written back here.
    /// </summary>
    protected override void AttachToModel()
    {
      base.AttachToModel();
      BindingOperations.SetBinding(Model, GridViewColumn.WidthProperty, new Binding("Width") { Source=this});
      SortDirectionProperty.InvalidateProperty(this);
      BindableValue.EnableBoundPropertyChanged(Model, true, SortableListViewResources.SortDirectionProperty, null, SortDirectionChanged);
      WeakEventHelpers.AddPropertyChangedListener(Model, new EventKey(false, this, Model), "ActualWidth", ActualWidthChanged);
    }
    /// <summary>
    /// Stores the rendered size. For example, after a column is dragged to 120 pixels wide, Width
    /// becomes 120.
    /// </summary>
    protected void ActualWidthChanged(object sender, EventKey key, EventArgs e)
    {
      Width = Model.ActualWidth;
    }

    /// <summary>
    /// Copies the column's sort direction into SortDirection. The equality check in
    /// OnSortDirectionChanged then keeps this from sorting again.
    /// </summary>
    protected void SortDirectionChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      SortDirection = SortableListViewResources.GetSortDirection(Model);
    }
    

    /// <summary>
    /// Undoes the three hookups made in AttachToModel on oldValue, using an EventKey built from the
    /// same arguments, before the base detach runs.
    /// </summary>
    protected override void DetachFromModel(GridViewColumn oldValue)
    {
      BindingOperations.ClearBinding(oldValue, GridViewColumn.WidthProperty);
      WeakEventHelpers.RemovePropertyChangedListener(oldValue, new EventKey(false, this, oldValue), "ActualWidth");
      BindableValue.EnableBoundPropertyChanged(oldValue, false, SortableListViewResources.SortDirectionProperty, null, SortDirectionChanged);
      base.DetachFromModel(oldValue);
    }
  }
}

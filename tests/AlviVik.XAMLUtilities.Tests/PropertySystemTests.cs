/*
 * Checks the attribute-driven property system. Each Character property is registered once as
 * static PropertyUpdatePropertyData, and its attributes add behavior to every read or change:
 * change events for dependent properties, update and changed hooks, filters, lazy creation,
 * defaults and naming of child objects. Hero and ListedCharacter add stores to a Character
 * registration from their static constructors, and these apply only to the subclass. Calls records
 * each hook in order.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class Character : BaseOwnedObject
    {
        public static PropertyUpdatePropertyData NameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Character), "Name");
        public static PropertyUpdatePropertyData TitleProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Character), "Title");
        public static PropertyUpdatePropertyData LevelProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Character), "Level");
        public static PropertyUpdatePropertyData NotesProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Character), "Notes");
        public static PropertyUpdatePropertyData ClassNameProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Character), "ClassName");
        public static PropertyUpdatePropertyData SummaryProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Character), "Summary");

        public List<string> Calls = new List<string>();

        private string _Name;
        /// <summary>
        /// An empty string is stored as null, a change also raises "Title" (ahead of "Name"), and
        /// OnNameChanged is passed the old value.
        /// </summary>
        [NullForEmpty, DependentProperty("Title"), CallOnChangedMethod(PassOldValue = true)]
        public string Name { get { return NameProperty.GetPropertyValue(this, ref _Name); } set { NameProperty.UpdatePropertyValue(this, ref _Name, value); } }
        /// <summary>
        /// The first change passes null, and concatenating null adds nothing, giving "Name was ".
        /// </summary>
        protected void OnNameChanged(string oldValue) { Calls.Add("Name was " + oldValue); }

        private string _Title;
        /// <summary>
        /// UpdateTitle is logged when Name changes, though Title is never set, because Title
        /// depends on Name.
        /// </summary>
        [CallUpdateMethod]
        public string Title { get { return TitleProperty.GetPropertyValue(this, ref _Title); } set { TitleProperty.UpdatePropertyValue(this, ref _Title, value); } }
        private void UpdateTitle() { Calls.Add("UpdateTitle"); }

        private int _Level;
        /// <summary>
        /// FilterLevel runs before the value is stored, so -3 is kept as 1 and the changed hook
        /// logs "Level 1".
        /// </summary>
        [FilteredValue, CallOnChangedMethod]
        public int Level { get { return LevelProperty.GetPropertyValue(this, ref _Level); } set { LevelProperty.UpdatePropertyValue(this, ref _Level, value); } }
        protected int FilterLevel(int value) { return value < 1 ? 1 : value; }
        protected virtual void OnLevelChanged() { Calls.Add("Level " + _Level); }

        private List<string> _Notes;
        /// <summary>
        /// CreateNotes runs on the first read and the same list is returned after that.
        /// </summary>
        [Lazy]
        public List<string> Notes { get { return NotesProperty.GetPropertyValue(this, ref _Notes); } set { NotesProperty.UpdatePropertyValue(this, ref _Notes, value); } }
        protected List<string> CreateNotes() { return new List<string> { "created" }; }

        private string _ClassName;
        /// <summary>
        /// Reads as "Fighter" while unset; an assigned value replaces it.
        /// </summary>
        [EnsureDefaultValue(DefaultValue = "Fighter")]
        public string ClassName { get { return ClassNameProperty.GetPropertyValue(this, ref _ClassName); } set { ClassNameProperty.UpdatePropertyValue(this, ref _ClassName, value); } }

        private Character _Summary;
        /// <summary>
        /// A Character assigned here gets the property's name as its Name if it has none.
        /// </summary>
        [NameObject]
        public Character Summary { get { return SummaryProperty.GetPropertyValue(this, ref _Summary); } set { SummaryProperty.UpdatePropertyValue(this, ref _Summary, value); } }

        private string nickname;
        /// <summary>
        /// A plain field, not registered, that still raises its change event through
        /// UpdatePropertyValue.
        /// </summary>
        public string Nickname { get { return nickname; } set { UpdatePropertyValue(ref nickname, value); } }
    }

    public class Hero : Character, INamedObject
    {
        static Hero()
        {
            // Makes a Level change on a Hero also raise "Nickname", ahead of "Level"; a plain
            // Character gets only "Level".
            LevelProperty.AddPropertyStores(typeof(Hero), new DependentPropertyAttribute("Nickname"));
        }

        /// <summary>
        /// The changed hook goes to this override, so on a Hero only "Hero level 4" is logged.
        /// </summary>
        protected override void OnLevelChanged() { Calls.Add("Hero level " + Level); }
    }

    public class ListedCharacter : Character, IListedObject
    {
        public System.Collections.IList ParentList { get; set; }

        static ListedCharacter()
        {
            // Makes a Name change refresh the item in its ParentList.
            NameProperty.AddPropertyStores(typeof(ListedCharacter), new RefreshListPropertyStorageAttribute());
        }
    }

    public class PropertySystemTests
    {
        /// <summary>
        /// Collects the PropertyChanged names in the order they are raised.
        /// </summary>
        private static List<string> Changes(NotifyPropertyChangedBase source)
        {
            var changes = new List<string>();
            source.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            return changes;
        }

        /// <summary>
        /// Traced: the first Name set raises Title then Name and logs UpdateTitle and "Name was ".
        /// Setting the same value again raises and logs nothing, Level -3 is stored as 1, and
        /// Nickname raises its own name.
        /// </summary>
        [Fact]
        public void AModelsAttributesRunOnAChange()
        {
            var character = new Character();
            var changes = Changes(character);

            character.Name = "Ayla";
            character.Name = "Ayla";
            character.Level = -3;
            character.Nickname = "Ay";

            Assert.Equal(new[] { "Title", "Name", "Level", "Nickname" }, changes);
            Assert.Equal(new[] { "UpdateTitle", "Name was ", "Level 1" }, character.Calls);
            Assert.Equal(1, character.Level);
            Assert.Equal(new[] { "created" }, character.Notes);
            Assert.Same(character.Notes, character.Notes);
            Assert.Equal("Fighter", character.ClassName);
            character.ClassName = "Mage";
            Assert.Equal("Mage", character.ClassName);
        }

        [Fact]
        public void AnEmptyStringIsStoredAsNull()
        {
            var character = new Character { Name = "Ayla" };
            character.Name = string.Empty;
            Assert.Null(character.Name);
        }

        [Fact]
        public void NameObjectNamesOnlyANamelessValue()
        {
            var owner = new Character();
            var child = new Hero();
            owner.Summary = child;
            Assert.Equal("Summary", child.Name);

            var named = new Hero { Name = "Kept" };
            owner.Summary = named;
            Assert.Equal("Kept", named.Name);
        }

        [Fact]
        public void StoresAddedForASubclassRunOnlyThereAndOverridesDispatch()
        {
            var hero = new Hero();
            var changes = Changes(hero);
            hero.Level = 4;
            Assert.Equal(new[] { "Nickname", "Level" }, changes);
            Assert.Equal(new[] { "Hero level 4" }, hero.Calls);

            var character = new Character();
            var characterChanges = Changes(character);
            character.Level = 4;
            Assert.Equal(new[] { "Level" }, characterChanges);
        }

        /// <summary>
        /// The collection handler is added after the items, so the only event is the Replace for
        /// item at index 1.
        /// </summary>
        [Fact]
        public void AChangeRefreshesTheItemInItsParentList()
        {
            var list = new ObservableList<ListedCharacter>();
            var item = new ListedCharacter { ParentList = list };
            var other = new ListedCharacter { ParentList = list };
            list.Add(other);
            list.Add(item);
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            item.Name = "Ayla";

            var refresh = Assert.Single(events);
            Assert.Equal(NotifyCollectionChangedAction.Replace, refresh.Action);
            Assert.Equal(1, refresh.NewStartingIndex);
            Assert.Same(item, refresh.NewItems[0]);
        }

        /// <summary>
        /// Asking through Hero returns the registration Character made, and a name with no
        /// registration gives null.
        /// </summary>
        [Fact]
        public void OneRegistrationPerDeclaringProperty()
        {
            Assert.Same(Character.LevelProperty, PropertyUpdateData.GetPropertyUpdateData(typeof(Hero), "Level"));
            Assert.Null(PropertyUpdateData.GetPropertyUpdateData(typeof(Hero), "Missing"));
        }
    }
}

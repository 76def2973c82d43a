/*
 * Builds a small model to show the library at work: Library is the root that lists Book as its
 * known type, and Book keeps two serialized properties through cached property-update data. Main
 * makes a book, changes it while a handler listens, exports it to an XML file and loads it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlviVik.XAMLUtilities;

namespace AlviVik.XAMLUtilities.Example
{
    public class Library : ModelRoot
    {
        public override IList<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(Book) };
        }
    }

    public class Book : BaseUserDataObject<Library>
    {
        public static PropertyUpdatePropertyData AuthorProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Book), "Author");
        private string _Author;
        [Serialize]
        public string Author
        {
            get { return AuthorProperty.GetPropertyValue(this, ref _Author); }
            set { AuthorProperty.UpdatePropertyValue(this, ref _Author, value); }
        }

        public static PropertyUpdatePropertyData PagesProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Book), "Pages");
        private int _Pages;
        [Serialize]
        public int Pages
        {
            get { return PagesProperty.GetPropertyValue(this, ref _Pages); }
            set { PagesProperty.UpdatePropertyValue(this, ref _Pages, value); }
        }

        public override string DefaultExtension { get { return ".book"; } }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no argument, a new folder with a random name under the temp path is used;
            // CreateDirectory does nothing when the folder already exists.
            var folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);

            var library = ModelRoots<Library>.Instance;
            var book = new Book { Owner = library, ID = "1", Name = "Dune", Author = "Frank Herbert", Pages = 412 };
            // The handler is attached after the initializer, so the values set there are never
            // reported to it.
            book.PropertyChanged += (sender, e) => Console.WriteLine("{0} changed to {1}", e.PropertyName, book.Pages);
            book.Pages = 896;

            var file = Path.Combine(folder, "dune.xml");
            library.Export(book, file);
            Console.WriteLine("Exported to {0}", file);

            // Reads the file just written, so the printed values show what the export kept.
            var loaded = library.LoadObjectFromXml<Book>(file);
            Console.WriteLine("Read back: {0} ({1}) by {2}, {3} pages", loaded.Name, loaded.ID, loaded.Author, loaded.Pages);
        }
    }
}

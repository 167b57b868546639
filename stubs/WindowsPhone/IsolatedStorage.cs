// Stand-in for the Windows Phone runtime's isolated storage: the app's store is a folder on disk
// that the host chooses, and the application settings are kept in it by DataContractSerializer.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageFile
    {
        internal static string Root;

        public static IsolatedStorageFile GetUserStoreForApplication()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Shared", "ShellContent"));
            return new IsolatedStorageFile();
        }

        /// <summary>
        /// Takes `\` or `/`, with or without a leading one.
        /// </summary>
        internal static string FullPath(string StorePath)
        {
            return Path.Combine(Root, StorePath.Replace('\\', '/').TrimStart('/'));
        }

        /// <summary>
        /// The names, without their folder, of the files that match a pattern with `?` and `*`.
        /// </summary>
        public string[] GetFileNames(string SearchPattern)
        {
            var Pattern = FullPath(SearchPattern);
            var Folder = Path.GetDirectoryName(Pattern);
            if (!Directory.Exists(Folder))
                return new string[0];
            // Names come back sorted with the default string comparer, while the real store
            // returns them in no specified order.
            return Directory.GetFiles(Folder, Path.GetFileName(Pattern)).Select(Path.GetFileName).OrderBy(N => N).ToArray();
        }

        public bool FileExists(string StorePath)
        {
            return File.Exists(FullPath(StorePath));
        }

        public IsolatedStorageFileStream CreateFile(string StorePath)
        {
            return new IsolatedStorageFileStream(FullPath(StorePath), FileMode.Create);
        }

        public IsolatedStorageFileStream OpenFile(string StorePath, FileMode Mode)
        {
            return new IsolatedStorageFileStream(FullPath(StorePath), Mode);
        }

        public void DeleteFile(string StorePath)
        {
            if (!FileExists(StorePath))
                throw new IsolatedStorageException("Unable to delete file.");
            File.Delete(FullPath(StorePath));
        }
    }

    public class IsolatedStorageException : Exception
    {
        public IsolatedStorageException(string Message) : base(Message) { }
    }

    public class IsolatedStorageFileStream : FileStream
    {
        internal IsolatedStorageFileStream(string FullPath, FileMode Mode) : base(FullPath, Mode)
        {
        }
    }

    /// <summary>
    /// One per process. Save writes every value with its type's name, so the next process reads
    /// the same objects back.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings _ApplicationSettings;
        private readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (_ApplicationSettings == null)
                    _ApplicationSettings = new IsolatedStorageSettings();
                return _ApplicationSettings;
            }
        }

        internal static void Forget()
        {
            _ApplicationSettings = null;
        }

        private IsolatedStorageSettings()
        {
            var Store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!Store.FileExists(FileName))
                return;
            using (var Reader = new StreamReader(Store.OpenFile(FileName, FileMode.Open)))
            {
                var Types = Reader.ReadLine().Split('\t', StringSplitOptions.RemoveEmptyEntries).Select(N => Type.GetType(N, true));
                using (var Xml = XmlReader.Create(Reader))
                    Values = (Dictionary<string, object>)new DataContractSerializer(Values.GetType(), Types).ReadObject(Xml);
            }
        }

        public bool Contains(string Key) { return Values.ContainsKey(Key); }
        public void Add(string Key, object Value) { Values.Add(Key, Value); }

        public object this[string Key]
        {
            get { return Values[Key]; }
            set { Values[Key] = value; }
        }

        public void Save()
        {
            var Types = Values.Values.Where(V => V != null).Select(V => V.GetType()).Distinct().ToList();
            using (var Writer = new StreamWriter(IsolatedStorageFile.GetUserStoreForApplication().CreateFile(FileName)))
            {
                Writer.WriteLine(string.Join("\t", Types.Select(T => T.AssemblyQualifiedName)));
                Writer.Flush();
                using (var Xml = XmlWriter.Create(Writer))
                    new DataContractSerializer(Values.GetType(), Types).WriteObject(Xml, Values);
            }
        }
    }
}

// PLAIN STAND-IN for the Lotus Notes client's COM classes (Domino), a host program these machines lack.
// A database it is asked to create is kept as a ZIP file at that path: one entry per saved document,
// "<folder>/<n>.eml" holding the text of its "MIME" item, else "<folder>/<n>.txt" with "Name: value" lines
// (no folder prefix while the document is in no folder); ACL grants go to the entry "acl.txt".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Domino
{
    /// <summary>
    /// Documents keep their items in memory and write nothing until Save; after that, each Save and
    /// each PutInFolder rewrites the document's ZIP entries, deleting the ones written before.
    /// </summary>
    public enum ACLLEVEL { ACLLEVEL_READER }

    public class NotesSession
    {
        public void Initialize(string password) { }
        /// <summary>
        /// This is a fixed value, whereas the real session reports the version of the installed
        /// client.
        /// </summary>
        public string NotesVersion => "8.5.3";
        /// <summary>
        /// This stub ignores server and createOnFail, whereas the real call opens the database on
        /// the named server.
        /// </summary>
        public NotesDatabase GetDatabase(string server, string dbFile, bool createOnFail) => new NotesDatabase(dbFile);
    }

    public class NotesSessionClass : NotesSession { }

    public class NotesDatabase
    {
        readonly string path;
        readonly object gate = new object();
        int count;

        internal NotesDatabase(string path) { this.path = path; }

        public NotesDatabase CreateFromTemplate(string server, string dbFile, bool inherit, int maxSize)
        {
            new ZipArchive(File.Create(dbFile), ZipArchiveMode.Create).Dispose();
            return new NotesDatabase(dbFile);
        }

        public void GrantAccess(string name, ACLLEVEL level) => Update(zip =>
        {
            ZipArchiveEntry old = zip.GetEntry("acl.txt");
            string acl = "";
            if (old != null)
            {
                using (var r = new StreamReader(old.Open())) acl = r.ReadToEnd();
                old.Delete();
            }
            Write(zip, "acl.txt", acl + name + "\t" + level + "\r\n");
        });

        public NotesDocument CreateDocument() => new NotesDocument(this, ++count);

        internal void Update(Action<ZipArchive> change)
        {
            lock (gate)
                using (var zip = new ZipArchive(File.Open(path, FileMode.Open), ZipArchiveMode.Update)) change(zip);
        }

        internal static void Write(ZipArchive zip, string name, string text)
        {
            using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write(text);
        }
    }

    public class NotesDocument
    {
        readonly NotesDatabase db;
        readonly int number;
        readonly Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> folders = new HashSet<string>();
        List<string> entries = new List<string>();
        bool saved;

        internal NotesDocument(NotesDatabase db, int number) { this.db = db; this.number = number; }

        public void ReplaceItemValue(string name, object value) { items[name] = value; }

        public bool Save(bool force, bool makeResponse)
        {
            saved = true;
            Store();
            return true;
        }

        public void PutInFolder(string folderName, bool createOnFail)
        {
            folders.Add(folderName.Replace('\\', '/'));
            if (saved) Store();
        }

        void Store()
        {
            bool isMime = items.TryGetValue("MIME", out object mime);
            string text = isMime ? Convert.ToString(mime) : string.Concat(items.Select(i => i.Key + ": "
                + (i.Value is Array a ? string.Join(", ", a.Cast<object>()) : Convert.ToString(i.Value)) + "\r\n"));
            string file = number + (isMime ? ".eml" : ".txt");
            db.Update(zip =>
            {
                foreach (string e in entries) zip.GetEntry(e).Delete();
                entries = folders.Count > 0 ? folders.Select(f => f + "/" + file).ToList() : new List<string> { file };
                foreach (string e in entries) NotesDatabase.Write(zip, e, text);
            });
        }
    }
}

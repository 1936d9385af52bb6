// Stand-in for the Firebase Unity SDK and the Realtime Database server. The database is a JSON file:
// https://<databaseId>.firebaseio.com/ is read from <databaseId>.json in FirebaseDatabase.Folder.
// No network. A read fails while the file can't be read, as it would while the server can't be reached.
// As a server answers over the network, a read and the first data of a listener arrive on
// a later frame of the engine's loop; listeners are raised there when the file changes on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public string DatabaseUrl;
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task<DependencyStatus> FixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) => app.DatabaseUrl = url;
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        /// <summary>The setting: the folder that holds the database files (default: $FIREBASE_DATABASE_FOLDER, else the working folder).</summary>
        public static string Folder = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FOLDER") ?? ".";
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        internal string FilePath
        {
            get
            {
                string host = new Uri(FirebaseApp.DefaultInstance.DatabaseUrl).Host;
                return Path.Combine(Folder, host.Substring(0, host.IndexOf('.')) + ".json");
            }
        }

        public DatabaseReference GetReference(string path) => new DatabaseReference(this, path);

        /// <summary>The whole database as the SDK gives values; null while the file can't be read.</summary>
        internal object Read(out string text)
        {
            try
            {
                text = File.ReadAllText(FilePath);
                using JsonDocument doc = JsonDocument.Parse(text);
                return Convert(doc.RootElement);
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                text = null;
                return null;
            }
        }

        /// <summary>Dictionary for an object, in the database's order (integer keys first, numerically), List for an array.</summary>
        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject().OrderBy(p => p.Name, KeyOrder.Instance)) d[p.Name] = Convert(p.Value);
                    return d;
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        class KeyOrder : IComparer<string>
        {
            internal static readonly KeyOrder Instance = new KeyOrder();
            public int Compare(string a, string b)
            {
                bool ai = long.TryParse(a, out long la), bi = long.TryParse(b, out long lb);
                if (ai && bi) return la.CompareTo(lb);
                if (ai != bi) return ai ? -1 : 1;
                return string.CompareOrdinal(a, b);
            }
        }
    }

    public class DatabaseError
    {
        public string Message;
    }

    public class ChildChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
        public ChildChangedEventArgs(DataSnapshot snapshot, DatabaseError error) { Snapshot = snapshot; DatabaseError = error; }
    }

    public class DataSnapshot
    {
        public string Key { get; }
        public object Value { get; }
        public DataSnapshot(string key, object value) { Key = key; Value = value; }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (Value is Dictionary<string, object> d) return d.Select(kv => new DataSnapshot(kv.Key, kv.Value));
                if (Value is List<object> l) return l.Select((v, i) => new DataSnapshot(i.ToString(), v));
                return Enumerable.Empty<DataSnapshot>();
            }
        }

        public bool HasChild(string path) => Child(path).Value != null;

        public DataSnapshot Child(string path)
        {
            object v = Value;
            foreach (string part in path.Split('/'))
                v = v is Dictionary<string, object> d && d.TryGetValue(part, out object c) ? c
                  : v is List<object> l && int.TryParse(part, out int i) && i >= 0 && i < l.Count ? l[i] : null;
            return new DataSnapshot(path.Split('/').Last(), v);
        }
    }

    public class DatabaseReference
    {
        readonly FirebaseDatabase db;
        readonly string path;
        EventHandler<ChildChangedEventArgs> added, changed;
        Dictionary<string, string> known;
        string lastText;
        bool polling;

        internal DatabaseReference(FirebaseDatabase db, string path) { this.db = db; this.path = path; }

        public string Key => path.Split('/').Last();

        DataSnapshot Snapshot(out string text) => new DataSnapshot(Key, new DataSnapshot(null, db.Read(out text)).Child(path).Value);

        /// <summary>The answer arrives at the start of the next frame; the read fails while the database file can't be read.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            var answer = new TaskCompletionSource<DataSnapshot>();
            NextFrame(() =>
            {
                DataSnapshot s = Snapshot(out string text);
                if (text == null) answer.SetException(new IOException("Can't reach the database at " + db.FilePath));
                else answer.SetResult(s);
            });
            return answer.Task;
        }

        /// <summary>Attaching raises the handler for every existing child, at the start of the next frame.</summary>
        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add
            {
                Listen();
                added += value;
                NextFrame(() =>
                {
                    foreach (DataSnapshot child in Snapshot(out _).Children) value(this, new ChildChangedEventArgs(child, null));
                });
            }
            remove => added -= value;
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { Listen(); changed += value; }
            remove => changed -= value;
        }

        static void NextFrame(Action arrive)
        {
            Action once = null;
            once = () => { Engine.beforeFrame -= once; arrive(); };
            Engine.beforeFrame += once;
        }

        void Listen()
        {
            if (polling) return;
            polling = true;
            known = State(Snapshot(out lastText));
            Engine.beforeFrame += Poll;
        }

        static Dictionary<string, string> State(DataSnapshot s) =>
            s.Children.ToDictionary(c => c.Key, c => JsonSerializer.Serialize(c.Value));

        /// <summary>When the file has changed: ChildAdded for each new child, ChildChanged for each changed one.</summary>
        void Poll()
        {
            DataSnapshot now = Snapshot(out string text);
            if (text == null || text == lastText) return;
            lastText = text;
            Dictionary<string, string> before = known;
            known = State(now);
            foreach (DataSnapshot child in now.Children)
            {
                if (!before.TryGetValue(child.Key, out string old)) added?.Invoke(this, new ChildChangedEventArgs(child, null));
                else if (old != known[child.Key]) changed?.Invoke(this, new ChildChangedEventArgs(child, null));
            }
        }
    }
}

// Stand-in for Mono.Android's Java.IO.File: a path on the local file system.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string path) { this.path = path; }
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.Path, child); }
        public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
        public string Path => path;
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Name => System.IO.Path.GetFileName(path);
        public string Parent => System.IO.Path.GetDirectoryName(path);
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public bool IsDirectory => Directory.Exists(path);
        public bool Mkdir() { if (Directory.Exists(path)) return false; Directory.CreateDirectory(path); return true; }
        public bool Mkdirs() => Mkdir();
        public bool Delete()
        {
            if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); return true; }
            if (Directory.Exists(path)) { Directory.Delete(path); return true; }
            return false;
        }
        public long Length() => System.IO.File.Exists(path) ? new FileInfo(path).Length : 0;
        public override string ToString() => path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }
}

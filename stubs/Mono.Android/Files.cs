// Stand-in for Mono.Android's Java.IO.File and Android.Net.Uri and for AndroidX.Core's
// FileProvider (no Android SDK here): real paths on this machine, file: URIs, and content: URIs
// mapped through the provider's paths file that 002's AndroidManifest.xml names.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Java.IO
{
    public class File
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }

        /// <summary>
        /// Path.GetFullPath also resolves "." and ".." segments and makes the path absolute against
        /// the current directory, whereas Java's getAbsolutePath leaves such segments in place.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        }
    }
}

namespace Android.Net
{
    public sealed class Uri
    {
        readonly string _text;

        Uri(string scheme, string authority, string path)
        {
            Scheme = scheme;
            Authority = authority;
            Path = path;
            string encoded = string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString));
            _text = scheme + "://" + authority + encoded;
        }

        public string Scheme { get; }

        public string Authority { get; }

        /// <summary>The decoded path, starting with '/'.</summary>
        public string Path { get; }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file", "", file.AbsolutePath.Replace('\\', '/'));
        }

        internal static Uri Content(string authority, string path)
        {
            return new Uri("content", authority, path);
        }

        /// <summary>The file on this machine that the URI names, or null.</summary>
        internal string GetFile()
        {
            if (Scheme == "file")
            {
                return Path;
            }
            if (Scheme == "content")
            {
                return AndroidX.Core.Content.FileProvider.GetFileForUri(this);
            }
            return null;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        /// <summary>
        /// content://AUTHORITY/NAME/RELATIVE-PATH for a file under one of the roots in the
        /// provider's paths file (external-path, files-path, cache-path, external-files-path,
        /// external-cache-path, root-path); throws as Android does when none holds the file.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // Roots are matched against the absolute path with no symlinks resolved, unlike
            // FileProvider, which compares canonical paths.
            string path = file.AbsolutePath;
            var root = Roots(authority)
                .Where(r => IsUnder(path, r.Item2))
                .OrderByDescending(r => r.Item2.Length)
                .FirstOrDefault();
            if (root == null)
            {
                throw new ArgumentException("Failed to find configured root that contains " + path);
            }
            string relative = path.Substring(root.Item2.Length).Replace('\\', '/').TrimStart('/');
            return Android.Net.Uri.Content(authority, "/" + root.Item1 + "/" + relative);
        }

        internal static string GetFileForUri(Android.Net.Uri uri)
        {
            // A name that no root carries gives null here, where FileProvider throws; a relative
            // part with ".." segments is combined as is, where FileProvider rejects a path that
            // resolves outside its root.
            string[] parts = uri.Path.TrimStart('/').Split(new[] { '/' }, 2);
            var root = Roots(uri.Authority).FirstOrDefault(r => r.Item1 == parts[0]);
            if (root == null)
            {
                return null;
            }
            return parts.Length > 1 ? Path.Combine(root.Item2, parts[1]) : root.Item2;
        }

        static bool IsUnder(string path, string dir)
        {
            return path == dir || path.StartsWith(dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
        }

        /// <summary>(name, folder) of each root in the provider's paths file.</summary>
        static Tuple<string, string>[] Roots(string authority)
        {
            var manifest = AppManifest.Load();
            string pathsFile = manifest.ProviderPathsFile(authority);
            if (pathsFile == null || !File.Exists(pathsFile))
            {
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            string device = Android.App.Application.DeviceFolder;
            string external = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            string data = Path.Combine(device, "data", manifest.Package);
            string appExternal = Path.Combine(external, "Android", "data", manifest.Package);
            return XDocument.Load(pathsFile).Root.Elements()
                .Select(e =>
                {
                    string baseDir;
                    switch (e.Name.LocalName)
                    {
                        case "root-path": baseDir = Path.GetPathRoot(device); break;
                        case "files-path": baseDir = Path.Combine(data, "files"); break;
                        case "cache-path": baseDir = Path.Combine(data, "cache"); break;
                        case "external-path": baseDir = external; break;
                        case "external-files-path": baseDir = Path.Combine(appExternal, "files"); break;
                        case "external-cache-path": baseDir = Path.Combine(appExternal, "cache"); break;
                        default: return null;
                    }
                    string sub = (string)e.Attribute("path") ?? "";
                    string dir = Path.GetFullPath(Path.Combine(baseDir, sub.TrimStart('/')));
                    if (dir.Length > 1)
                    {
                        dir = dir.TrimEnd(Path.DirectorySeparatorChar);
                    }
                    return Tuple.Create((string)e.Attribute("name"), dir);
                })
                .Where(r => r != null && r.Item1 != null)
                .ToArray();
        }
    }
}

// Stand-in for the engine's Resources: files under Resources/ in the current directory; missing art is a blank placeholder.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static string Root => Path.Combine(Directory.GetCurrentDirectory(), "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }

        static Object Load(string path, Type type)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase))
                : null;
            var found = file != null ? FromFile(file, type) : null;
            if (found != null || type == typeof(TextAsset)) return found;
            var blank = Blank(type);
            if (blank != null) blank.name = Path.GetFileName(path);
            return blank;
        }

        static bool IsImage(string file) => new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(file).ToLowerInvariant());

        static Object FromFile(string file, Type type)
        {
            Object result = null;
            if (!IsImage(file))
            {
                if (type.IsAssignableFrom(typeof(TextAsset))) result = new TextAsset(File.ReadAllText(file));
            }
            else if (type == typeof(Sprite) || type.IsAssignableFrom(typeof(Texture2D)))
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                texture.name = Path.GetFileNameWithoutExtension(file);
                result = type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
            }
            if (result != null) result.name = Path.GetFileNameWithoutExtension(file);
            return result;
        }

        static Object Blank(Type type)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            if (type.IsAssignableFrom(typeof(Texture2D))) return new Texture2D(2, 2);
            // Any other non-abstract Object type, GameObject included, is constructed here. A
            // missing asset of such a type therefore still yields an object named after the path,
            // while Unity's Load gives null.
            return type.IsAbstract ? null : Activator.CreateInstance(type, true) as Object;
        }
    }
}

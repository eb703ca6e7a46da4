// Stand-in for Unity's UnityEngine: only what FoodBalancing calls, or what its host needs to drive it.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(System.Type type)
        {
            return (ScriptableObject)System.Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// Made with new here; Unity warns against that for a MonoBehaviour.
    /// </summary>
    public class MonoBehaviour : Object
    {
    }

    public class Sprite : Object
    {
    }

    // A bundle here is a text file naming its assets, one a line; each asset is blank.
    public class AssetBundle
    {
        private readonly List<string> m_names = new List<string>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            StreamReader reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                bundle.m_names.Add(line.Trim());
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object, new()
        {
            return m_names.Contains(name) ? new T { name = name } : null;
        }
    }

    public static class Random
    {
        private static readonly System.Random m_random = new System.Random();

        public static int Range(int min, int max)
        {
            return m_random.Next(min, max);
        }
    }
}

// Stand-in for UnityEngine's assets and sound: Resources (reads the Resources folder copied
// beside the build output), TextAsset, AudioClip (names a sound file, never decoded), AudioSource,
// Animator, RangeAttribute.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TEXT_EXTENSIONS = { ".txt", ".json", ".bytes" };

        /// <summary>
        /// path has no extension, as in Unity. Null when nothing of that type is there.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(full);
            if (systemTypeInstance == typeof(TextAsset))
            {
                foreach (string extension in TEXT_EXTENSIONS)
                {
                    if (File.Exists(full + extension))
                    {
                        TextAsset asset = new TextAsset(File.ReadAllText(full + extension));
                        asset.name = name;
                        return asset;
                    }
                }
            }
            else if (systemTypeInstance == typeof(AudioClip))
            {
                string directory = Path.GetDirectoryName(full);
                if (File.Exists(full))
                    return new AudioClip(name);
                if (Directory.Exists(directory))
                {
                    foreach (string file in Directory.GetFiles(directory, name + ".*"))
                        if (Path.GetFileNameWithoutExtension(file) == name)
                            return new AudioClip(name);
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    /// <summary>
    /// Stands for a sound; only its name is kept.
    /// </summary>
    public class AudioClip : Object
    {
        internal AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Plays nothing: Play and Stop set isPlaying; the output is silence.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
        }
    }

    /// <summary>
    /// Animates nothing: keeps the parameters it is given.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;

        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value)
        {
            m_parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            object value;
            return m_parameters.TryGetValue(name, out value) && (bool)value;
        }

        public void SetInteger(string name, int value)
        {
            m_parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            m_parameters.Remove(name);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}

/*
 * Describes, as a ScriptableObject asset, which asset bundles hold interactive content. Each entry
 * names a bundle, its scene names, the files it holds and whether it is included in the build.
 * Each file carries a CRC, a hash string and a platform. Its path is stored with forward slashes,
 * and realPath converts between that stored form and the running system's separator.
 */
using System;
using System.IO;
using UnityEngine;

public class AssetBundleConfiguration : ScriptableObject
{
    [SerializeField]
    public InteractiveContentInfo[] interactiveContent;

    [Serializable]
    public class InteractiveContentFile
    {
        [SerializeField]
        public string path;

        [SerializeField]
        public uint crc;

        [SerializeField]
        public string hash;

        [SerializeField]
        public string platform;

        /// <summary>
        /// The getter turns the stored "content/a.bundle" into "content\a.bundle" on Windows; where
        /// the separator is '/', any backslash becomes '/'. The setter rewrites backslashes, and
        /// any other platform separator, to '/', so the serialized path keeps one form whichever
        /// system wrote it.
        /// </summary>
        public string realPath
        {
            get
            {
                string outputPath = path;
                if (Path.DirectorySeparatorChar != '\\')
                {
                    outputPath = outputPath.Replace('\\', Path.DirectorySeparatorChar);
                }

                if (Path.DirectorySeparatorChar != '/')
                {
                    outputPath = outputPath.Replace('/', Path.DirectorySeparatorChar);
                }

                return outputPath;
            }
            set
            {
                string outputPath = value.Replace('\\', '/');
                if (Path.DirectorySeparatorChar != '/' && Path.DirectorySeparatorChar != '\\')
                {
                    outputPath = outputPath.Replace(Path.DirectorySeparatorChar, '/');
                }

                if (Path.AltDirectorySeparatorChar != '/' && Path.AltDirectorySeparatorChar != '\\')
                {
                    outputPath = outputPath.Replace(Path.AltDirectorySeparatorChar, '/');
                }

                path = outputPath;
            }
        }
    }

    [Serializable]
    public class InteractiveContentInfo
    {
        [SerializeField]
        public string assetBundle;

        [SerializeField]
        public string[] scenes;

        [SerializeField]
        public InteractiveContentFile[] files;

        [SerializeField]
        public bool includeInBuild;
    }
}

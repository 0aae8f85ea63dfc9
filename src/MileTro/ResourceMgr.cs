using System.IO;
using UnityEngine;

namespace MileTro
{
    public class ResourceMgr
    {
        public static readonly ResourceMgr Instance = new ResourceMgr();

        /// <summary>
        /// The bytes of a file under Resources, named with its extension; null when there is none.
        /// </summary>
        public byte[] ReadBytes(string path)
        {
            var asset = Resources.Load<TextAsset>(Path.ChangeExtension(path, null));
            return asset == null ? null : asset.bytes;
        }
    }
}

// Stand-in for MelonLoader's MelonInfoAttribute: names the assembly's mod type, name, version and author.
using System;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public partial class MelonInfoAttribute
    {
        public MelonInfoAttribute(Type type, string name, string version, string author, string downloadLink = null)
        {
            SystemType = type;
            Name = name;
            Version = version;
            Author = author;
            DownloadLink = downloadLink;
        }

        public Type SystemType { get; }

        public string Name { get; }

        public string Version { get; }

        public string Author { get; }

        public string DownloadLink { get; }
    }
}

// Stand-in for MelonLoader's MelonGameAttribute: the game (developer and name) a mod is made for; null matches any.
using System;

namespace MelonLoader
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public partial class MelonGameAttribute
    {
        public MelonGameAttribute(string developer = null, string name = null)
        {
            Developer = developer;
            Name = name;
        }

        public string Developer { get; }

        public string Name { get; }
    }
}

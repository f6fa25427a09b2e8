using System;

namespace Common
{
    /// <summary>
    /// ItemId
    /// </summary>
    /// <remarks>
    /// Identifies a policy item: its name, its usage and its index among the items of that name.
    /// </remarks>
    public class ItemId
    {
        public string Name { get; set; }
        public string Usage { get; set; }
        public int Index { get; set; }

        public ItemId()
        {
            this.Name = String.Empty;
            this.Usage = String.Empty;
        }

        public ItemId(string name) : this()
        {
            this.Name = name;
        }
    }
}

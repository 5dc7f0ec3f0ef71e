using System;

namespace FileSystem
{
    /// <summary>
    /// Names the table column a field or a one-argument setter method reads. An empty name marks a
    /// member that no column fills directly (setter methods fill it instead).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class CSVNameAttribute : Attribute
    {
        public string name { get; private set; }

        public CSVNameAttribute(string name)
        {
            this.name = name;
        }
    }
}

// Stand-in for the SQLiteNetExtensions package (not served here): the TextBlob attribute that
// 001's models (Approvals.Count, Tuple.Segment, Tuple.Year) put on properties sqlite-net cannot store.
using System;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Marks a property that is kept as JSON text in the string property named by
    /// TextProperty. It derives from sqlite-net's Ignore attribute, so sqlite-net makes no column
    /// for the marked property itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : SQLite.IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }
}

/*
 * Defines an attribute that attaches one settable string to any code element.
 */
using System; 

namespace DalvoNia.Enum
{
    public class TextAttribute : Attribute
    {
        public TextAttribute(string value)
        {
            Value = value;
        }
        public string Value { get; set; }
    }
     
}

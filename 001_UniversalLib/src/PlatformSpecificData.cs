/*
 * Named object with field values keyed by field name, plus a reference type made of a name and a
 * GUID.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace UniversalLib
{
    public class PlatformSpecificData
    {
        public string ObjectName;
        public Dictionary<string, object> FieldValues = new Dictionary<string, object>();

        public class ObjectReference
        {
            public string Name;
            public string GUID;
        }
    }
}

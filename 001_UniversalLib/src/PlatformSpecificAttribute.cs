/*
 * Marker attribute with no data, allowed once on a class, struct or field, and inherited by
 * subclasses.
 */
using System;

namespace UniversalLib
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class PlatformSpecificAttribute : Attribute
    {
        public PlatformSpecificAttribute()
        {

        } //end constructor
    }
}

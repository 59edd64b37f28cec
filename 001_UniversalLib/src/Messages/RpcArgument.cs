/*
 * Wraps one RPC value as a raw object plus the full name of its type, so it can be serialized. On
 * read, Arg resolves that name to a Type and converts the raw value to it. Type lookups are cached
 * for all instances in a static dictionary.
 */
namespace UniversalLib.Messages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class RpcArgument
    {
        #region Static Fields

        /// <summary>
        /// Shared by every instance and keyed by full type name, so the loaded assemblies are
        /// searched only the first time a name is seen.
        /// </summary>
        private static Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();

        #endregion

        #region Fields

        public object RawArg;

        public string TypeName;

        private object _arg;

        #endregion

        #region Constructors and Destructors

        public RpcArgument()
        {
        }

        public RpcArgument(object arg)
        {
            // A null argument leaves RawArg and TypeName null, and Arg then yields null.
            if (arg == null)
            {
                return;
            }

            Type type = arg.GetType();

            if (type.IsEnum && (arg is int || arg is long))
            {
                arg = (int)arg;
            }
            else if (type.IsEnum && arg is string)
            {
                arg = Enum.Parse(type, (string)arg);
            }

            this.RawArg = arg;
            this.TypeName = type.FullName;
        }

        #endregion

        #region Public Properties

        public object Arg
        {
            get
            {
                // Caches the converted value in _arg. A null result is not cached, so GetArg runs
                // again on each read.
                return this._arg ?? (this._arg = this.GetArg());
            }
        }

        #endregion

        #region Public Methods and Operators

        private object GetArg()
        {
            if (this.TypeName == null || this.RawArg == null)
            {
                return null;
            }

            Type type;
            // Type.GetType with a plain full name finds only types in the calling assembly or
            // mscorlib, so the other loaded assemblies are searched after it.
            if (!_typeCache.TryGetValue(this.TypeName, out type))
            {
                _typeCache[this.TypeName] = type = Type.GetType(this.TypeName) ??
                    AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(this.TypeName)).FirstOrDefault(t => t != null);
            }

            // A raw enum value held as a number, such as 2, is turned into the enum member with
            // that number before the conversion, and RawArg keeps the converted value.
            if (type.IsEnum)
            {
                this.RawArg = Enum.ToObject(type, this.RawArg);
            }

            return Convert.ChangeType(this.RawArg, type);
        }

        public override string ToString()
        {
            var str = (this.Arg ?? "null").ToString().Replace('\n', ' ').Replace('\r', ' ');
            // Keeps at most 30 characters: a 45-character value prints as its first 30 followed by
            // "...".
            if (str.Length > 30)
            {
                str = str.Substring(0, 30) + "...";
            }

            return string.Format("{{ {0} : {1} }}", str, this.TypeName ?? "null");
        }

        #endregion
    }
}

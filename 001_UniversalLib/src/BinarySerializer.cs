/*
 * Implements ISerializer over BinaryFormatter for byte arrays only; both text methods throw
 * NotSupportedException. Deserialization installs a binder that resolves each type named in the
 * stream. The binder admits a type only if it comes from the core library, this assembly or T's
 * assembly. It checks array element types and generic arguments the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace UniversalLib
{
    public class BinarySerializer : ISerializer
    {
        public T DeserializeText<T>(string text)
        {
            throw new System.NotSupportedException();
        }

        public string SerializeText<T>(T obj)
        {
            throw new System.NotSupportedException();
        }

        public T DeserializeBytes<T>(byte[] data)
        {
            var formatter = new BinaryFormatter();
            // typeof(object).Assembly covers core types such as string; a type from any other
            // assembly in the stream throws SerializationException.
            formatter.Binder = new RestrictedBinder(typeof(object).Assembly, typeof(BinarySerializer).Assembly, typeof(T).Assembly);
            using (var memoryStream = new MemoryStream(data))
                return (T)formatter.Deserialize(memoryStream);
        }
        
        public byte[] SerializeToBytes<T>(T obj)
        {
            var formatter = new BinaryFormatter();
            // 4096 is only an initial capacity; the stream grows for larger object graphs.
            using(var memoryStream = new MemoryStream(4096))
            {
                formatter.Serialize(memoryStream, obj);
                return memoryStream.ToArray();
            }
        }

        private sealed class RestrictedBinder : SerializationBinder
        {
            private readonly HashSet<Assembly> _allowedAssemblies;

            public RestrictedBinder(params Assembly[] allowedAssemblies)
            {
                _allowedAssemblies = new HashSet<Assembly>(allowedAssemblies);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // false makes GetType return null instead of throwing for an unknown name, so
                // unknown and disallowed types fail the same way.
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type is not allowed: " + typeName);
                return type;
            }

            private bool IsAllowed(Type type)
            {
                // An array is judged by its element type, so int[] passes while an array of a type
                // from an outside assembly does not.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (!_allowedAssemblies.Contains(type.Assembly))
                    return false;
                // A generic type passes only if its own assembly and every type argument pass, so
                // a List<X> with X from an outside assembly is rejected.
                return !type.IsGenericType || type.GetGenericArguments().All(IsAllowed);
            }
        }
    }
}

/*
 * Maps registered types to short names and back again for Newtonsoft's serialisation binder
 * interface. Register keeps two dictionaries in step, one for each direction, and rejects any
 * pairing that conflicts with an earlier one. During serialisation BindToName looks up the name
 * for a type, and during deserialisation BindToType looks up the type for a name. Types and names
 * that were never registered yield null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;

namespace Evtalor.Common
{
    /// <summary>
    /// An implementation of the serialisation binder interface built atop dictionaries mapping
    /// between type names and objects.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is a very simple implementation - think of it as "can mostly be used with DictionarySerializationBinder"
    /// if that helps - that allows type names to be mapped to types and vice verse.
    /// </para>
    /// <para>
    /// Bindings are one to one or none at all; you cannot map the same type to multiple
    /// names or vice versa.
    /// </para>
    /// </remarks>
    public class SimpleSerializationBinder : ISerializationBinder
    {
        /// <summary>
        /// Both maps are written together in Register, so every entry here has its mirror in the
        /// other map.
        /// </summary>
        private readonly Dictionary<Type, string> _nameLookup = new Dictionary<Type, string>();
        private readonly Dictionary<string, Type> _typeLookup = new Dictionary<string, Type>();

        public SimpleSerializationBinder()
        {}

        /// <summary>
        /// Registers the type to bind to the name specified.
        /// </summary>
        /// <typeparam name="TType"></typeparam>
        /// <param name="name"></param>
        /// <remarks>
        /// This will throw <see cref="ArgumentException"/> if the name or type have already been registered.
        /// </remarks>
        public void Register<TType>(string name) where TType: class
        {
            // The generic form only forwards typeof(TType) to the non-generic overload.
            Register(typeof(TType), name);
        }

        /// <summary>
        /// Registers the name with the type specified.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <remarks>
        /// This will throw <see cref="ArgumentException"/> if type or name have already been registered.
        /// </remarks>
        public void Register(Type type, string name)
        {
            Guard.NotNull(nameof(type), type, "The type must be specified.");
            Guard.NotNull(nameof(name), name, "The name for the type must be specified");
            Guard.MustDeriveFromType(nameof(type), type, typeof(object));

            // Registering a type again with the same name is allowed; a different name throws, and
            // the comparison is case-sensitive.
            if(_nameLookup.TryGetValue(type, out string currentName)) {
                if(!name.Equals(currentName, StringComparison.Ordinal)) {
                    throw new ArgumentException($"Type '{type.FullName}' has already been registered with name '{currentName}'");
                }
            }

            // Name lookups use the dictionary's default, case-sensitive comparison.
            if(_typeLookup.TryGetValue(name, out Type currentType)) {
                if(!type.Equals(currentType)) {
                    throw new ArgumentException($"Name '{name}' has already been registered for type '{currentType.FullName}'");
                }
            }

            // Both checks run before either map is written, so a rejected registration leaves both
            // maps unchanged.
            _nameLookup[type] =  name;
            _typeLookup[name] = type;
        }

        void ISerializationBinder.BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            /** Assembly name is always null so we have to ignore it here.**/
            assemblyName = null;
            // An unregistered type leaves typeName null.
            _nameLookup.TryGetValue(serializedType, out typeName);
        }

        Type ISerializationBinder.BindToType(string assemblyName, string typeName)
        {
            // An unknown name gives null rather than throwing.
            if(_typeLookup.TryGetValue(typeName, out Type type)) return type;

            return null;
        }
    }
}

/*
 * Caches one string lookup per enum type, built from its SerialisableEnumAttribute values with
 * reverse lookups, in a single shared instance. Lookups built with and without supportUndecoated
 * are kept in separate caches, so the same type can hold one of each.
 */
using System;
using System.Collections.Concurrent;

#nullable enable

namespace Evtalor.Common
{
    internal class SerialisableEnumManager
    {
        readonly ConcurrentDictionary<Type, EnumLookup<string>> _lookups                                = new ConcurrentDictionary<Type, EnumLookup<string>>();
        readonly ConcurrentDictionary<Type, EnumLookup<string>> _lookupsUndecoratedSupported = new ConcurrentDictionary<Type, EnumLookup<string>>();

        public static readonly SerialisableEnumManager Instance = new SerialisableEnumManager();

        private SerialisableEnumManager()
        { }

        public EnumLookup<string> GetLookupFor(Type enumType, bool supportUndecoated)
        {
            // The flag picks the cache because it changes how the lookup is built.
            var dict = supportUndecoated ? _lookupsUndecoratedSupported : _lookups;
            
            if (dict.TryGetValue(enumType, out var instance))
            {
                return instance;
            }
            else
            {
                EnumLookup<string> lookup = EnumLookup<string>.BuildUsing<SerialisableEnumAttribute>(enumType, includeReverseLookups: true, supportUndecoated);

                if (dict.TryAdd(enumType, lookup))
                {
                    return lookup;
                }
                else // This would only happen in case of a race condition or failed teardown (not that there is one)
                {
                    // TryAdd fails when another call stored a lookup first, and returning the
                    // stored one keeps every caller on that instance while the one just built is
                    // dropped.
                    return dict[enumType]; // Next one will be right
                }
            }
        }

        public EnumLookup<string> GetLookupFor<TEnumType>( bool supportUndecoated) where TEnumType : Enum
        {
            var enumType = typeof(TEnumType);

            return GetLookupFor(enumType, supportUndecoated);
        }
    }
}

/*
 * Read-only views of named parameter groupings: an array holds an ordered entry list, a collection
 * holds entries keyed by name.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public interface IParametersArray
    {
        string Name {get;}
        List<IParametersArrayEntry> EntryList { get; }
    }
    public interface IParametersArrayEntry
    {
        uint Index { get; }
        object Value { get; }
        IParameter RefIndex { get; }
        /// <summary>
        /// Receives the whole entry list so an entry can take its value from another entry in that
        /// list.
        /// </summary>
        void UpdateValue(List<IParametersArrayEntry> entries);
    }
    public interface IParametersCollection
    {
        string Name { get; }
        Dictionary<string, IParametersCollectionEntry> EntryList { get; }
    }
    public interface IParametersCollectionEntry
    {
        string Name { get; }
        object Value { get; }
    }
}

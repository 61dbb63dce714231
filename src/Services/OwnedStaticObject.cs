/*
 * Holds one owned static map object: its definition, two counts that can change later and the
 * pattern names available to it.
 */
using System;
using System.Collections.Generic;
using Map.Objects.Static.Definitions;
using Services.Network;
using Services.Network.Responses;
using Utils.Task;
using Zenject;

namespace Services
{
    public sealed class OwnedStaticObject
    {
        public OwnedStaticObject(StaticObjectDefinition definition, int countOfType, int countOfExemplar, IEnumerable<string> availablePatterns)
        {
            // Only the definition is checked; counts and patterns are stored as given, so a null
            // pattern sequence is accepted.
            if (definition == null)
                throw new ArgumentNullException("definition");
            Definition = definition;
            CountOfType = countOfType;
            CountOfExemplar = countOfExemplar;
            AvailablePatterns = availablePatterns;
        }

        public StaticObjectDefinition Definition { get; private set; }
        public int CountOfType { get; set; }
        public int CountOfExemplar { get; set; }
        public IEnumerable<string> AvailablePatterns { get; private set; }
    }
}

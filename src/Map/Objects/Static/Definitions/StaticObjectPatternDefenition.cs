/*
 * Names a pattern with a primary and a secondary colour. A null or empty name throws
 * ArgumentNullException instead of only being logged, so every instance has a name.
 */
using System;
using UnityEngine;

namespace Map.Objects.Static.Definitions
{
    public class StaticObjectPatternDefenition
    {
        public StaticObjectPatternDefenition(string name, Color primaryColor, Color secondaryColor)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
        }
        public string Name { get; private set; }
        public Color PrimaryColor { get; private set; }
        public Color SecondaryColor { get; private set; }
    }
}

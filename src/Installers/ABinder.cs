/*
 * Serializable base mapping an interface type to an implementation chosen by UseLocal.
 */
using System;
using System.Collections.Generic;

namespace Installers
{
    [Serializable]
    public abstract class ABinder
    {
        public bool UseLocal;
        public abstract KeyValuePair<Type, Type> Binding { get; }
    }
}

/*
 * The Binding maps TInterface to TLocal when UseLocal is set, and to TNetwork otherwise. The
 * constraints require both to implement TInterface.
 */
using System;
using System.Collections.Generic;

namespace Installers
{
    [Serializable]
    public class GenericBinder<TLocal, TNetwork, TInterface> : ABinder where TLocal : TInterface
        where TNetwork : TInterface
    {
        public override KeyValuePair<Type, Type> Binding =>
            new KeyValuePair<Type, Type>(typeof(TInterface), UseLocal ? typeof(TLocal) : typeof(TNetwork));
    }
}

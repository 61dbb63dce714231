/*
 * A future that is already complete when it is constructed: it builds one static object model per
 * map object state through the factory, then reports completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Static;
using Services.Network.Responses;
using Utils;
using Zenject;

namespace Services.Location
{
    public class StaticObjectModelsFuture : IFuture<IEnumerable<StaticObjectModel>>
    {
        public event Action<IFuture<IEnumerable<StaticObjectModel>>> Completed = f => { };
        public event Action<IFuture<IEnumerable<StaticObjectModel>>> Cancelled = f => { };
        public bool IsCompleted { get; private set; }
        public bool IsCancelled { get; private set; }
        public IEnumerable<StaticObjectModel> Result { get; private set; }

        public StaticObjectModelsFuture(IEnumerable<VisitLocationResponse.MapObjectState> data,
            StaticObjectModel.Factory factory)
        {
            // ToList runs the factory once per state right now, so enumerating Result later does
            // not create the models again.
            Result =
                data.Select(
                    state => factory.Create(state)
                    ).ToList();
            IsCompleted = true;
            // Raised inside the constructor, before any caller can subscribe, so callers should
            // read IsCompleted; Cancelled is never raised here.
            Completed(this);
        }
    }
}

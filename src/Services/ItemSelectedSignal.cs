using Zenject;

namespace Services
{
    //First parameter is view id, second is item id
    public class ItemSelectedSignal : Signal<ItemSelectedSignal, string, string>
    {
    }
}

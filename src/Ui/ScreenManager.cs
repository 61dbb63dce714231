/*
 * Declares an internal class with no members.
 */
using UnityEngine;

namespace Ui
{
    class ScreenManager
    {
    }

}

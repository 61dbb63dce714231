/*
 * Selectable button tagged with an inspector-set ChatType, which callers read to know which chat
 * it selects.
 */
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Chat
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Button))]
    public sealed class ChatTypeButton : SelectableButton
    {
        [SerializeField] private ChatType _chatType;

        public ChatType ChatType => _chatType;
    }
}

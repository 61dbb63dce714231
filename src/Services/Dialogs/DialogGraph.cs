/*
 * Walks one list of DialogData as a graph: Current starts at the first entry and moves whenever
 * any button in the list is pressed. StartDialog jumps to the entry whose Id matches the button's
 * target. CloseDialog and OpenUi unhook every button and set Current to null, which DialogEngine
 * treats as the end of the graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ui;
using Utils;
using Zenject;

namespace Services.Dialogs
{
    public class DialogGraph
    {
        public readonly string Id;
        public ObservedValue<DialogData> Current;
        private readonly List<DialogData> _dialogsData;
        [Inject]
        private UiManager _uiManager;

        public DialogGraph(List<DialogData> dialogsData, string id)
        {
            Id = id;
            _dialogsData = dialogsData;
            // First() throws on an empty list, so every graph needs at least one dialog.
            Current = new ObservedValue<DialogData>(_dialogsData.First());
            foreach (var item in _dialogsData)
            {
                foreach (var button in item.Buttons)
                {
                    button.PressedEvent += ButtonOnPressedEvent;
                }
            }
        }

        /// <summary>
        /// Graphs built from the same dialogs key share the same DialogButtonData objects, so a
        /// finished graph left subscribed would keep reacting to their presses.
        /// </summary>
        private void CleanUp()
        {
            foreach (var item in _dialogsData)
            {
                foreach (var button in item.Buttons)
                {
                    button.PressedEvent -= ButtonOnPressedEvent;
                }
            }
        }

        private void ButtonOnPressedEvent(DialogButtonData dialogButtonData)
        {
            switch (dialogButtonData.TargetType)
            {
                case  DialogTargetType.StartDialog:
                    Current.Value = _dialogsData.First(it => it.Id == dialogButtonData.Target);
                    break;
                case DialogTargetType.CloseDialog:
                    CleanUp();
                    Current.Value = null;
                    break;
                case DialogTargetType.OpenUi:
                    _uiManager.ShowWindow(dialogButtonData.Target);
                    CleanUp();
                    Current.Value = null;                    
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public class Factory : Factory<List<DialogData>, string, DialogGraph>
        {
        }
    }

}

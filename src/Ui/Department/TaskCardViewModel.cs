/*
 * Wraps a task's data provider together with an observable selection flag that starts false.
 */
using Services.Office;
using Utils;

namespace Ui.Department
{
    public class TaskCardViewModel
    {
        public TaskCardViewModel(TaskDataProvider task)
        {
            TaskDataProvider = task;
            Selected = new ObservedValue<bool>(false);
        }

        public TaskDataProvider TaskDataProvider { get; private set; }

        public ObservedValue<bool> Selected { get; private set; }
    }
}

/*
 * Minimal task contract with a single Start method, which IAsyncTask extends.
 */
namespace Utils.Task
{
   public interface ITask
   {
      void Start();
   }
}

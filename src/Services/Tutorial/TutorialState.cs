/*
 * Tutorial progress flag: Started is 0 and Finished is 1.
 */
namespace Services.Tutorial
{
  public enum TutorialState
  {
    Started,
    Finished
  }
}

/*
 * Locker that is never available, with no notice or message arguments and nothing to clear.
 */
namespace Services.Location.Lockers
{
    public class TutorialLocationLocker : ALocationLocker
    {
        public override object[] NoticeObjects { get { return new object[0]; } }
        public override object[] MessageObjects { get { return new object[0];} }
        public override bool IsAvaliable { get { return false;} }
        public override void Clear(){}
    }
}

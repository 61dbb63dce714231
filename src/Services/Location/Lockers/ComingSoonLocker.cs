/*
 * Locker that is never available; its message gets a single empty-string argument and its notice
 * none, and it holds nothing to clear.
 */
namespace Services.Location.Lockers
{
    public class ComingSoonLocker : ALocationLocker
    {
        public override object[] MessageObjects
        {
            get { return new object[]{string.Empty}; }
        }

        public override bool IsAvaliable
        {
            get { return false; }
        }

        public override object[] NoticeObjects { get { return new object[0];} }
        public override void Clear()
        {
            
        }
    }
}

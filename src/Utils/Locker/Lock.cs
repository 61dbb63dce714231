/*
 * Locker reports locked while at least one Lock it was given has not been removed. Lock is an
 * empty object that counts only by identity.
 */
using System.Collections.Generic;

namespace Utils.Locker
{
    public class Lock
    {
        
    }
    
    
    public class Locker
    {
        
        private readonly List<Lock> _locks = new List<Lock>();

        public void AddLock(Lock keyLock)
        {
            _locks.Add(keyLock);
        }

        public void RemoveLock(Lock keyLock)
        {
            // List.Remove removes one occurrence, so a lock added twice must be removed twice.
            _locks.Remove(keyLock);
        }

        public bool IsLocked => _locks.Count > 0;

    }
}

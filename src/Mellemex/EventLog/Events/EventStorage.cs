/*
 * Batches event lines into packs, each mirrored to a file named by the pack's Guid. New events go
 * to one pending pack. That pack moves to the complete set when it is full or is completed
 * explicitly. Complete packs are kept until RemovePack drops them from memory and disk. On
 * construction, every file already on disk is reloaded as a complete pack, including a pending
 * pack left from an earlier run, so unsent events survive restarts.
 */
using System;
using System.Collections.Generic;
using Mellemex.EventLog.Utils;

namespace Mellemex.EventLog.Events {
    public class EventStorage {

        private readonly int _maxPackSize;

        private readonly Dictionary<Guid, IEventPack> _completePacks = new Dictionary<Guid, IEventPack>();
        private readonly PersistentStorage _storage;

        private EventPack _pendingPack;
        private System.Guid _pendingPackId;
        private int _pendingPackSize;


        public EventStorage(string directoryName, int maxPackSize)
        {
            _maxPackSize = maxPackSize;
            _storage = new PersistentStorage(directoryName);

            foreach (var filename in _storage.List()) {
                // Each file name must parse as a Guid, or the constructor throws.
                _completePacks.Add(new Guid(filename), new EventPack(_storage.Read(filename)));
            }

            NewPendingPack();
        }


        public IEnumerable<KeyValuePair<Guid, IEventPack>> CompletePacks
        {
            get { return _completePacks; }
        }


        public void AddEvent(string item)
        {
            _pendingPack.Add(item);
            ++_pendingPackSize;

            // Writing to disk on every event, not only on completion, is what lets a
            // crash-interrupted pending pack be recovered as a complete one.
            _storage.Append(_pendingPackId.ToString(), item);

            // With a maximum of 10, the tenth event completes the pack; a maximum of 0 or 1
            // completes it after every event.
            if (_pendingPackSize >= _maxPackSize) {
                CompleteCurrentPack();
            }
        }


        public void CompleteCurrentPack()
        {
            // An empty pending pack is kept, so no empty pack is ever sent, and no file exists for
            // it yet.
            if (_pendingPackSize == 0) {
                return;
            }

            _completePacks.Add(_pendingPackId, _pendingPack);
            NewPendingPack();
        }

        public void RemovePack(Guid id)
        {
            _completePacks.Remove(id);
            _storage.Delete(id.ToString());
        }


        private void NewPendingPack()
        {
            _pendingPack = new EventPack();
            _pendingPackId = Guid.NewGuid();
            _pendingPackSize = 0;
        }

    }
}

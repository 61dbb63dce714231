/*
 * Holds lists of checkpoints keyed by string, starting empty.
 */
using System.Collections.Generic;

namespace Services.Tutorial
{
    public class TutorialStorage
    {
        public Dictionary<string, List<Checkpoint>> TutorialConfigs = new Dictionary<string, List<Checkpoint>>();
    }
}

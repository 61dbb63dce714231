namespace Mellemex.EventLog.Utils {
    /**
     * Generates sequential integers starting from 0 for each given timestamp
     */
    public class IdProvider {
        
        /// <summary>
        /// Starts at 0, so the first Get for time 0 returns 0 with no reset.
        /// </summary>
        private int _currentTime;
        private int _currentId;


        public IdProvider()
        {
            _currentTime = 0;
            _currentId   = 0;
        }


        public int Get(int time)
        {
            // For example, times 100, 100, 101 give ids 0, 1, 0.
            if (time != _currentTime) {
                _currentTime = time;
                _currentId   = 0;
            }

            return _currentId++;
        }
    }
}

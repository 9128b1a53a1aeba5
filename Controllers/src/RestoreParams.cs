/*
 * Tracks restore attempts against a limit and gives the delay before each one; callers advance
 * Count.
 */
namespace Controllers
{
    public class RestoreParams
    {
        public int Count { get; set; }

        public int Timeout { get; set; }

        public int Attempts { get; set; }

        public bool IsFinished => Attempts <= Count;

        public void Reset()
        {
            Timeout = 6000;
            Attempts = 12;
        }

        public int CurrentDelay
        {
            get
            {
                // With FirstDelay 500 and Timeout 6000, Count 0 gives 500 and later counts give
                // 6000. A FirstDelay of 20000 gives 20000, 10000, then 6000. Each read above Count
                // 0 may halve again.
                if (Count == 0)
                {
                    _lastDelay = FirstDelay;
                    return FirstDelay;
                }
                if (_lastDelay <= Timeout)
                {
                    return Timeout;
                }
                _lastDelay = _lastDelay / 2;
                if (_lastDelay <= Timeout)
                {
                    return Timeout;
                }
                return _lastDelay;
            }
        }

        public int FirstDelay { get; set; } = 500;

        private int _lastDelay = 0;
    }
}

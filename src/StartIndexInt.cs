/*
 * Mutable integer wrapper that starts at 0. Because it is a reference type, every holder of one
 * instance reads and updates the same index.
 */
using MonoTouch.Foundation;
using MonoTouch.UIKit;
using CarWeiboClient;

namespace CarWeiboClient
{
    public class StartIndexInt
    {
        int _startIndex;
        public StartIndexInt()
        {
            _startIndex = 0;
        }

        public int index
        {
            get { return _startIndex; }
            set { _startIndex = value; }
        }

    }
}

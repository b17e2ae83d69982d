using UnityEngine;

namespace HyperCasual
{
    public class ApplicationStatusDetector
    {
        /// <summary>
        /// True when the engine reports the network as reachable (carrier or local area network).
        /// </summary>
        public static bool HasNetworkConnection()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}

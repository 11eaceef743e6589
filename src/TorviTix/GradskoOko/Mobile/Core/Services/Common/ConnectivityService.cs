/*
 * Wraps Xamarin.Essentials connectivity. IsConnected reports whether internet access is available,
 * and the handler subscribed in the constructor republishes each platform change as a Prism
 * ConnectivityChanged event carrying that same boolean.
 */
using TorviTix.GradskoOko.Mobile.Core.Events;
using TorviTix.GradskoOko.Mobile.Core.Interfaces;
using TorviTix.GradskoOko.Mobile.Core.Interfaces.Infrastructure;
using Prism.Events;
using Xamarin.Essentials;

namespace TorviTix.GradskoOko.Mobile.Core.Services.Common
{
    public class ConnectivityService : IConnectivityService
    {
        private readonly IEventAggregator _eventAggregator;

        public ConnectivityService(IEventAggregator eventAggregator)
        {
            try
            {
                _eventAggregator = eventAggregator;
                
                Connectivity.ConnectivityChanged += OnConnectivityChanged;
            }
            catch { }
        }

        public bool IsConnected()
            => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Re-reads NetworkAccess instead of using e, so subscribers get true only for full
        /// Internet access, not local or constrained access.
        /// </summary>
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
            => _eventAggregator.GetEvent<ConnectivityChanged>().Publish(IsConnected());
    }
}

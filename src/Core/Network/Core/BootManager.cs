/*
 * Declares two callbacks that each receive a GenericNetworkStatus.
 */
using Core.Advertisement;

namespace Core.Network.Core
{
    public delegate void OnBootComplete(GenericNetworkStatus status);
    public delegate void OnNetworkStatusUpdated(GenericNetworkStatus status);
}

/*
 * Defines the outcomes a startup synchronization can report, plus callback types that deliver that
 * outcome or a changed GenericNetworkStatus.
 */
using UnityEngine;
using Core.Advertisement;
using Core.IAP;
using Core.Network.Core;

namespace Core.Network
{
    public enum StartupSynchronizationStatus
    {
        OK,
        InitializationFailedContinue,
        InitializationFailedRetry,
        InitializationFailedQuit,
        InitializationFailedWaitForever,
    }

    public delegate void OnStartupSyncComplete(StartupSynchronizationStatus status);

    public delegate void OnNetworkStatusChanged(GenericNetworkStatus status);

}

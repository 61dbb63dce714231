/*
 * Supplies an auth key pair through callbacks: the first callback receives the AuthKeyPair and the
 * second signals cancellation.
 */
using Services.Network.Responses;
using System;

namespace Initialization.Network.InitializeNetworkServiceTask
{
    public interface IAuthDataProvider
    {
        void GetKeyValuePair(Action<AuthKeyPair> pairReceivedAction, Action CancelAction);
    }
}

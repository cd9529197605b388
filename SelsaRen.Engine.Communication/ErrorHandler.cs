/*
 * Logs every exception raised by the agent's operations by adding itself as an error handler to
 * each channel dispatcher of the service host. Only ApplyDispatchBehavior and HandleError do any
 * work; the other interface members are empty.
 */
namespace SelsaRen.Engine.Communication
{
    using SelsaRen.Common.Logging;
    using System;
    using System.Collections.ObjectModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Service behaviour that logs every fault the agent's operations raise.
    /// </summary>
    public class ErrorHandler : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            Logger.Exception(error);
            // Returning false tells WCF the error is not handled, so its default handling still
            // follows the logging.
            return false;
        }

        /// <summary>
        /// Left empty, so the fault that WCF built is sent unchanged.
        /// </summary>
        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}

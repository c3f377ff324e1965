using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Opens a session channel of the contract T to the Kactus app server at host:port.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // The address, trailing slash included, must match the server endpoint.
            // SecurityMode.None sends messages without authentication or encryption.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/");
            // This must run before CreateChannel, because the channel's serializers are built from
            // the endpoint's behaviors when the channel is created.
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    // Gives each operation's serializer the operation's own known types ([ServiceKnownType]),
    // which Mono leaves out on synchronous operations. Client and server both use it.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        private KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            var types = new List<Type>(knownTypes);
            types.AddRange(operation.KnownTypes);
            return base.CreateSerializer(type, name, ns, types);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (var operation in endpoint.Contract.Operations)
            {
                // The default behavior is removed so that only this one builds the serializers.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }
    }
}

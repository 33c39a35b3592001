using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Mono ignores [ServiceKnownType] on synchronous operations, so an object[] sent where the
    /// contract says object does not cross. This gives every operation's serializer the known
    /// types declared on the contract's operations. Apply it to a client factory's or a host
    /// endpoint's contract before opening.
    /// </summary>
    public static class TiposConocidos
    {
        public static void Aplicar(ContractDescription contrato)
        {
            List<Type> tipos = new List<Type>();
            foreach (OperationDescription operacion in contrato.Operations)
            {
                foreach (Type tipo in operacion.KnownTypes)
                {
                    if (!tipos.Contains(tipo))
                    {
                        tipos.Add(tipo);
                    }
                }
            }
            foreach (OperationDescription operacion in contrato.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new Serializador(operacion, tipos));
            }
        }

        class Serializador : DataContractSerializerOperationBehavior
        {
            IList<Type> tipos;

            public Serializador(OperationDescription operacion, IList<Type> tipos) : base(operacion)
            {
                this.tipos = tipos;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, tipos);
            }
        }
    }
}

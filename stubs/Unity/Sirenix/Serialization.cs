// Stand-in for Sirenix.Serialization (Odin serializer): the attribute that marks a member for Odin to serialize.
using System;

namespace Sirenix.Serialization
{
    public class OdinSerializeAttribute : Attribute { }
}

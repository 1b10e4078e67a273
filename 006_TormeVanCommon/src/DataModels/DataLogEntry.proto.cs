/*
 * Describes one log record for protobuf-net, with three optional unsigned values (a millisecond
 * offset, a date and a time) and a list of ParameterEntry items as field 8. Fields this class does
 * not declare are kept in an extension object, so they survive a read and rewrite.
 */
using global::ProtoBuf;
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.IO;

namespace TormeVan.Common.DataModels
{
    [global::ProtoBuf.ProtoContract(Name=@"DataLogEntry")]
    public  class DataLogEntry : global::ProtoBuf.IExtensible
    {
        private uint? _millisecond_offset;
        /// <summary>
        /// TwosComplement on an unsigned field writes a plain varint, so small values take few
        /// bytes.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"millisecond_offset", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint? millisecond_offset
        {
            get => _millisecond_offset;
            set { _millisecond_offset = value; }
        }
        private uint? _date;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"date", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint? date
        {
            get => _date;
            set { _date = value; }
        }
        private uint? _time;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint? time
        {
            get => _time;
            set { _time = value; }
        }
        /// <summary>
        /// The list is readonly and has no setter, so protobuf-net adds decoded items to this same
        /// instance. Callers fill it with Add rather than by assigning a new list.
        /// </summary>
        private readonly List<ParameterEntry> _parameters = new List<ParameterEntry>();
        [global::ProtoBuf.ProtoMember(8, Name=@"parameters", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<ParameterEntry> parameters { get => _parameters; }

        /// <summary>
        /// Created lazily by Extensible.GetExtensionObject when createIfMissing is true, it holds
        /// fields read from the wire that this class has no member for.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}

/*
 * Holds one parameter of a log record: a numeric id marked required (field 1) and separate value
 * slots for bool, unsigned and signed 32- and 64-bit integers, float, double and string (fields 2
 * to 9). Each slot is nullable and independent, so nothing in this class links an id to a
 * particular slot or stops several slots from being set at once. Signed integers use ZigZag
 * encoding, the float is fixed-size and the string starts empty. As in DataLogEntry, unrecognised
 * wire fields are kept in an extension object and written back on reserialization.
 */
using global::ProtoBuf;
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.IO;
using global::System.Data;

namespace TormeVan.Common.DataModels
{
    [global::ProtoBuf.ProtoContract(Name=@"ParameterEntry")]
    public  class ParameterEntry : global::ProtoBuf.IExtensible
    {
        private uint? _paramID;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"paramID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint? paramID
        {
            get => _paramID;
            set { _paramID = value; }
        }
        private bool? _bool_value;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"bool_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(false)]
        public bool? bool_value
        {
            get => _bool_value;
            set { _bool_value = value; }
        }
        private uint? _u32_value;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"u32_value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0u)]
        public uint? u32_value
        {
            get => _u32_value;
            set { _u32_value = value; }
        }
        private int? _s32_value;
        /// <summary>
        /// ZigZag maps signed values to small unsigned ones before varint encoding: -1 becomes 1
        /// and 1 becomes 2, so -1 fits in one byte instead of the ten bytes a two's-complement
        /// varint would use.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"s32_value", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(0)]
        public int? s32_value
        {
            get => _s32_value;
            set { _s32_value = value; }
        }
        private ulong? _u64_value;
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"u64_value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0UL)]
        public ulong? u64_value
        {
            get => _u64_value;
            set { _u64_value = value; }
        }
        private long? _s64_value;
        /// <summary>
        /// Uses the same ZigZag mapping for 64-bit values, so values near zero, negative ones
        /// included, stay short on the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"s64_value", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        [global::System.ComponentModel.DefaultValue(0L)]
        public long? s64_value
        {
            get => _s64_value;
            set { _s64_value = value; }
        }
        private float? _float_value;
        /// <summary>
        /// FixedSize writes the float as exactly four bytes, whatever its value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"float_value", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValue(0f)]
        public float? float_value
        {
            get => _float_value;
            set { _float_value = value; }
        }
        private double? _double_value;
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"double_value", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(0d)]
        public double? double_value
        {
            get => _double_value;
            set { _double_value = value; }
        }
        /// <summary>
        /// Starts as an empty string rather than null, matching its DefaultValue of "".
        /// </summary>
        private string _string_value = "";
        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name=@"string_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string string_value
        {
            get => _string_value;
            set { _string_value = value; }
        }

        /// <summary>
        /// Stores unknown fields for this message. It is filled the same way as in DataLogEntry.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
    
}

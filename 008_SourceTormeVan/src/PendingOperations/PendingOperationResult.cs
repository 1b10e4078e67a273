using ProtoBuf;

namespace TormeVan.Farm.PendingOperations;

#region PROTOCONTRACTS

/// <summary>
/// The ProtoEnum names and values set the wire encoding. Renumbering or renaming a member breaks
/// exchange with the other side of the queue.
/// </summary>
[ProtoContract]
public enum PendingOperationResult: int
{
    [ProtoEnum(Name = "NONE", Value = 0)]
    NONE = 0x00,
    [ProtoEnum(Name = "SUCCESS", Value = 1)]
    SUCCESS = 0x01,
    [ProtoEnum(Name = "FAIL", Value = 2)]
    FAIL = 0x02,
    [ProtoEnum(Name = "FAIL_LIST_FULL", Value = 3)]
    FAIL_LIST_FULL = 0x03,
    [ProtoEnum(Name = "FAIL_ID_NOT_FOUND", Value = 4)]
    FAIL_ID_NOT_FOUND = 0x04,
    [ProtoEnum(Name = "FAIL_ID_FOUND", Value = 5)]
    FAIL_ID_FOUND = 0x05,
    [ProtoEnum(Name = "INCORRECT_FORMAT", Value = 6)]
    INCORRECT_FORMAT = 0x06,
    [ProtoEnum(Name = "VALUE_OVERFLOW", Value = 7)]
    VALUE_OVERFLOW = 0x07,
    [ProtoEnum(Name = "ERROR", Value = 254)]
    ERROR = 0x08,
}

#endregion

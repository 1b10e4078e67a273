using ProtoBuf;

namespace TormeVan.Farm.PendingOperations;

#region PROTOCONTRACTS

/// <summary>
/// protobuf-net writes each member's own value, so the values set the wire encoding (ERROR is 254
/// on the wire). Renumbering a member breaks exchange with the other side of the queue. The
/// callers name several results in more than one way; those names are aliases of the result they
/// mean.
/// </summary>
[ProtoContract]
public enum PendingOperationResult: int
{
    [ProtoEnum(Name = "NONE")]
    NONE = 0x00,
    [ProtoEnum(Name = "SUCCESS")]
    SUCCESS = 0x01,
    [ProtoEnum(Name = "FAIL")]
    FAIL = 0x02,
    [ProtoEnum(Name = "FAIL_LIST_FULL")]
    FAIL_LIST_FULL = 0x03,
    [ProtoEnum(Name = "FAIL_ID_NOT_FOUND")]
    FAIL_ID_NOT_FOUND = 0x04,
    [ProtoEnum(Name = "FAIL_ID_FOUND")]
    FAIL_ID_FOUND = 0x05,
    [ProtoEnum(Name = "INCORRECT_FORMAT")]
    INCORRECT_FORMAT = 0x06,
    [ProtoEnum(Name = "VALUE_OVERFLOW")]
    VALUE_OVERFLOW = 0x07,
    [ProtoEnum(Name = "ERROR")]
    ERROR = 0xFE,

    Undefined = NONE,
    NoResult = NONE,
    NoOperation = NONE,

    Success = SUCCESS,
    Completed = SUCCESS,
    ExecutedSuccessfully = SUCCESS,
    LIST_CLEARED = SUCCESS,

    Fail = FAIL,
    FAILURE = FAIL,
    Failure = FAIL,

    FailListFull = FAIL_LIST_FULL,

    FailIDNotFound = FAIL_ID_NOT_FOUND,
    NOT_FOUND = FAIL_ID_NOT_FOUND,
    NotFoundFailure = FAIL_ID_NOT_FOUND,
    DoesntExist = FAIL_ID_NOT_FOUND,
    EditItemNotFound = FAIL_ID_NOT_FOUND,
    Mismatch = FAIL_ID_NOT_FOUND,

    FailIDFound = FAIL_ID_FOUND,
    DUPLICATE_ENTRY = FAIL_ID_FOUND,
    AlreadyExists = FAIL_ID_FOUND,
    ItemAlreadyExists = FAIL_ID_FOUND,
    Duplicate = FAIL_ID_FOUND,
    AddFailedDuplicateId = FAIL_ID_FOUND,

    FailIncorrectCommandFormat = INCORRECT_FORMAT,
    FailValueOverflow = VALUE_OVERFLOW,

    FailGenericLocal = ERROR,
    NotImplemented = ERROR,
    NotSupported = ERROR,
    UnsupportedOperation = ERROR,
}

#endregion

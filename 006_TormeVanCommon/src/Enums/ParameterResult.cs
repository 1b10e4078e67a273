/*
 * Parameter result codes with fixed values 0 to 6; SetSucceed aliases OK, and None at 255 lies
 * outside that range.
 */
namespace TormeVan.Common.Enums
{
    public enum ParameterResult
    {
        OK              = 0,
        ERROR           = 1,
        INVALID_PID     = 2,
        OUT_OF_RANGE    = 3,
        ACCESS_DENIED   = 4,
        INCORRECT_FORMAT = 5,
        TOO_LARGE        = 6,
        SetSucceed = OK,
        /// <summary>
        /// No result read yet.
        /// </summary>
        None = 255
    };
}

/*
 * Raises AngleCalibrateResultReceived with the result code of an angle calibration.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface IAngleCalibrateResultListener
    {
        event EventHandler<AngleCalibrateResultCode> AngleCalibrateResultReceived;
    }
}

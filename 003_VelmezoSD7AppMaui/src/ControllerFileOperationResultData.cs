/*
 * Pairs a file name with the result code of a controller file operation; the code defaults to None
 * when omitted.
 */
using RenviRio.FileOperations;

namespace Velmezo.SD7.App.Maui;

public struct ControllerFileOperationResultData
{
    public string FileName;
    public ControllerFileOperationResult ResultCode;

    public ControllerFileOperationResultData(string fileName, ControllerFileOperationResult resultCode = ControllerFileOperationResult.None)
    {
        FileName = fileName;
        ResultCode = resultCode;
    }
}

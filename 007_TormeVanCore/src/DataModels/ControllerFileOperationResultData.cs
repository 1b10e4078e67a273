/*
 * Pairs a controller file name with the result code of an operation on it; the code is None unless
 * the constructor is given one.
 */
using TormeVan.Core.FileIO;

namespace TormeVan.Core.DataModels
{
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
}

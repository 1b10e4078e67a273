namespace RenviRio.Communication.BluetoothClassic.Android
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
        static Resource()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}

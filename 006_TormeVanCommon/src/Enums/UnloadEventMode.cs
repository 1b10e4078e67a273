namespace TormeVan.Common.Enums
{
    public enum UnloadEventMode
    {
        /// <summary>
        /// Implicit values from zero in declaration order; Init is the default.
        /// </summary>
        Init,
        Blocked,
        Hold,
        Start,
        Unloading,
        End,
        Cancel,
        Semi_Start,
        Semi_End,
        Manual_Start,
        Manual_Unloading,
        Manual_End,
        Manual_Hold,
        // The two quiet modes as the archive service names them.
        Idle = Init,
        Weighing = Hold,
        // The unloading modes as the shell's weight alarms name them.
        UnloadInProgress = Unloading,
        UnloadCartInProgress = Manual_Unloading
    }
}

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
        UnloadCartInProgress = Manual_Unloading,
        // The auto controls page's names for the detection modes, in the order it lists them.
        Off = 0, CartAndDelayOff, CartSpeedOnAndDelayOff, DelayOn, Double, Timeout, TimeoutCartAndDelayOff,
        TimeoutCartSpeedOnAndDelayOff, TimeoutDelayOn, TimeoutDoubleCartAndDelayOff, TimeoutDoubleCartSpeedOnAndDelayOff,
        TimeoutDoubleDelayOff, TimeoutDoubleDelayOn,
        // The general settings page's event names (UnloadEventState), new values after the ones above.
        UnloadAutoEvent = Manual_Hold + 1, UnloadFoldSwitchSeen, UnloadPPEvent, UnloadPPFoldSwitchSeen, UnloadPPMonitorEvent,
        UnloadPPSpreadSwitchSeen, UnloadSpreadSwitchSeen, UnloadLocalSwitchSeen, UnloadRemoteSwitchSeen, UnloadPPLocalSwitchSeen,
        UnloadPPRemoteSwitchSeen, UnloadManualSwitchSeen, UnloadNoEvent, LoadEvent, LoadFoldSwitchSeen, NoLoadSwitchSeen, NeutralModeEvent
    }
}

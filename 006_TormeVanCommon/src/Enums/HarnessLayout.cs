namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Byte-backed, so the underlying value fits a single byte; HM_CONNECT is 0 and HM_PRO is 1.
    /// </summary>
    public enum HarnessLayout : byte
    {
        HM_CONNECT,
        HM_PRO,
        NoGate,

        // The name the joystick page uses for the same layout.
        ProHarness = HM_PRO
    }
}

/*
 * Critical-level fault for a software version mismatch, with its own OK and cancel labels and a
 * settable Action.
 */
using System;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class MismatchSoftwareVersionFault : Fault
{
    public override Level Level => Level.Critical;
    public override string Message => ResourceStrings.FaultMismatchSoftwareMessage!;

    public override string Header => ResourceStrings.FaultMisMatchSoftwareVersionHeader!;

    public override string Detail => ResourceStrings.FaultMismatchSoftwareVersionDetail!;

    /// <summary>
    /// Only the getters are overridden, so reads return the resource text whatever is assigned
    /// through the inherited setter.
    /// </summary>
    public override string OkMessage => ResourceStrings.TakeMeThere!;
    public override string CancelMessage => ResourceStrings.Close!;

    public override Action? Action { get; set; }
}

/*
 * Critical-level fault for a controller programmed with a different product; message, header and
 * detail each read their own ResourceStrings entry whenever they are accessed.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class ControllerProgrammedWithDifferentVelmezoProductFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultControllerProgrammedWithDifferentVelmezoProductMessage!;

    public override string Header => ResourceStrings.FaultControllerProgrammedWithDifferentVelmezoProductHeader!;
    public override string Detail => ResourceStrings.FaultControllerProgrammedWithDifferentVelmezoProductDetail!;
}

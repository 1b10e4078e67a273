/*
 * Button with bold text that cuts off overflowing text at its end.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Controls;

public class FaultButton : Button
{
    public FaultButton()
    {
        FontAttributes = FontAttributes.Bold;
        LineBreakMode = LineBreakMode.TailTruncation;
    }
}

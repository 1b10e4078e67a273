using Acr.UserDialogs;

namespace Stubs.Tests;

public class UserDialogsTests
{
    [Fact]
    public async Task PromptAsync_WaitsForAnswerAndRefusesInvalidText()
    {
        var dialogs = new UserDialogsImpl();
        var prompt = dialogs.PromptAsync(new PromptConfig
        {
            Title = "Email",
            InputType = InputType.Email,
            OnTextChanged = args => args.IsValid = args.Value.Contains('@'),
        });
        var open = Assert.Single(dialogs.Open);

        // The text has no '@', so the OnTextChanged check marks it invalid, the answer is refused
        // and the prompt task stays pending.
        Assert.False(open.Answer(0, "nobody"));
        Assert.False(prompt.IsCompleted);
        Assert.True(open.Answer(0, "a@b.c"));

        var result = await prompt;
        Assert.True(result.Ok);
        Assert.Equal("a@b.c", result.Value);
        // Once answered, the dialog leaves the Open list.
        Assert.Empty(dialogs.Open);
    }

    [Fact]
    public void ActionSheet_RunsTheChosenOptionOrCancel()
    {
        var dialogs = new UserDialogsImpl();
        var chosen = new List<string>();
        dialogs.ActionSheet(new ActionSheetConfig
        {
            Options = [new ActionSheetOption("kg", () => chosen.Add("kg")), new ActionSheetOption("lb", () => chosen.Add("lb"))],
            Cancel = new ActionSheetOption("Cancel", () => chosen.Add("cancel")),
        });
        var sheet = Assert.Single(dialogs.Open);
        Assert.Equal(["kg", "lb", "Cancel"], sheet.Buttons);

        sheet.Answer(1);

        Assert.Equal(["lb"], chosen);
        // The sheet has already been answered, so a second answer on it is refused.
        Assert.False(sheet.Answer(2));
    }

    [Fact]
    public async Task ConfirmAsync_CancelButtonGivesFalse()
    {
        var dialogs = new UserDialogsImpl();
        var confirm = dialogs.ConfirmAsync("Delete the unload?", "Delete Unload", "Delete Unload", "Cancel");

        dialogs.Open[0].Answer(1);

        Assert.False(await confirm);
    }
}

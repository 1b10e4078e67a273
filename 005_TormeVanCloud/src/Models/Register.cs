namespace TormeVan.Cloud.Models;

/// <summary>A new account with the carts it starts with.</summary>
public class Register
{
    public string Name { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string RepeatPassword { get; set; }
    public List<Cart> Carts { get; set; }
    public DateTime SeasonStartDate { get; set; }
}

/// <summary>How a cloud call went, with the message to show the user.</summary>
public class ResponseStatus
{
    public bool Success { get; set; }
    public string Message { get; set; }
}

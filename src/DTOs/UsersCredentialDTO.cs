/*
 * Carries an email and password pair, each preset to a fixed default string.
 */
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.DTOs;

public class UsersCredentialDTO
{
    public string Email { get; set; } = "user@mail.example";
    public string Password { get; set; } = "YOUR_PASSWORD";
}

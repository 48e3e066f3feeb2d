namespace Melvanex.Application.Services.User
{
    /// <summary>
    /// Provides methods for generation passwords.
    /// </summary>
    public interface IPasswordService
    {
        /// <summary>
        /// Generates password.
        /// </summary>
        /// <returns>Generated password.</returns>
        string Generate();

        /// <summary>
        /// Generates password with specified length.
        /// </summary>
        /// <param name="length">Password length.</param>
        /// <returns>Generated password.</returns>
        string Generate(int length);

        /// <summary>
        /// Generates password with specified length.
        /// </summary>
        /// <param name="minLength">Minimal password length.</param>
        /// <param name="maxLength">Maximum password length.</param>
        /// <returns>Generated password.</returns>
        string Generate(int minLength, int maxLength);

        /// <summary>
        /// Generates random token.
        /// </summary>
        /// <returns>Generated token.</returns>
        string GenerateToken();
    }
}

// Stand-in for ASP.NET Identity 2.x: the user validator run by UserManager.CreateAsync/UpdateAsync.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>Validates an item before it is saved.</summary>
    public interface IIdentityValidator<in T>
    {
        Task<IdentityResult> ValidateAsync(T item);
    }

    /// <summary>Checks the user name (non-empty, unique, optionally alphanumeric) and, if required, a unique email.</summary>
    public class UserValidator<TUser, TKey> : IIdentityValidator<TUser>
        where TUser : class, IUser<TKey>
        where TKey : IEquatable<TKey>
    {
        private readonly UserManager<TUser, TKey> _manager;

        public UserValidator(UserManager<TUser, TKey> manager)
        {
            _manager = manager ?? throw new ArgumentNullException(nameof(manager));
            AllowOnlyAlphanumericUserNames = true;
        }

        public bool AllowOnlyAlphanumericUserNames { get; set; }

        public bool RequireUniqueEmail { get; set; }

        public virtual async Task<IdentityResult> ValidateAsync(TUser item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var errors = new List<string>();
            // The alphanumeric rule below uses char.IsLetterOrDigit, so it rejects '@', '_' and
            // '.' and accepts non-ASCII letters, unlike Identity 2.x, which allows only ASCII
            // letters, digits, '@', '_' and '.'.
            if (string.IsNullOrWhiteSpace(item.UserName))
            {
                errors.Add("Name cannot be null or empty.");
            }
            else if (AllowOnlyAlphanumericUserNames && !item.UserName.All(char.IsLetterOrDigit))
            {
                errors.Add($"User name {item.UserName} is invalid, can only contain letters or digits.");
            }
            else
            {
                var owner = await _manager.FindByNameAsync(item.UserName);
                if (owner != null && !owner.Id.Equals(item.Id))
                {
                    errors.Add($"Name {item.UserName} is already taken.");
                }
            }

            if (RequireUniqueEmail)
            {
                var email = await _manager.GetEmailAsync(item);
                if (string.IsNullOrWhiteSpace(email))
                {
                    errors.Add("Email cannot be null or empty.");
                }
                else
                {
                    var owner = await _manager.FindByEmailAsync(email);
                    if (owner != null && !owner.Id.Equals(item.Id))
                    {
                        errors.Add($"Email '{email}' is already taken.");
                    }
                }
            }

            return errors.Count == 0 ? IdentityResult.Success : IdentityResult.Failed(errors.ToArray());
        }
    }
}

using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace Melvanex.Domain.Aggregates.UserAgg
{
    /// <summary>
    /// A person who signs in: an admin without a broker, or a user of one broker. An archived user
    /// is locked out until an admin makes them active again.
    /// </summary>
    public class User : IUser<int>
    {
        /// <summary>
        /// Lockout end of an archived user. Far in the future, but within what the database stores.
        /// </summary>
        private static readonly DateTimeOffset LockedForever = new DateTimeOffset(9999, 12, 31, 0, 0, 0, TimeSpan.Zero);

        public int Id { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Users sign in with their email address, so the user name is the email.
        /// </summary>
        public string UserName
        {
            get => Email;
            set => Email = value;
        }

        public bool EmailConfirmed { get; set; }

        public string DisplayName { get; set; }

        public string MobilePhone { get; set; }

        public int RoleId { get; set; }

        public int? BrokerId { get; set; }

        public int LocaleId { get; set; }

        public string PasswordHash { get; set; }

        public string SecurityStamp { get; set; }

        public int AccessFailedCount { get; set; }

        public bool LockoutEnabled { get; set; }

        public DateTimeOffset LockoutEndDateUtc { get; set; }

        /// <summary>
        /// Tokens issued before this time are no longer accepted.
        /// </summary>
        public DateTime? InvalidateTokenTimestamp { get; set; }

        /// <summary>
        /// Invited until the email is confirmed, then archived while locked, otherwise active.
        /// </summary>
        public UserState State => !EmailConfirmed ? UserState.Invited : IsLocked() ? UserState.Archived : UserState.Active;

        public bool IsLocked()
        {
            return LockoutEndDateUtc > DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Locking holds until unlocked; unlocking also ends a lockout after failed sign-ins.
        /// </summary>
        public void SetLocked(bool locked)
        {
            if (locked)
            {
                LockoutEnabled = true;
                LockoutEndDateUtc = LockedForever;
            }
            else if (IsLocked())
            {
                LockoutEndDateUtc = DateTimeOffset.UtcNow;
            }
        }

        public Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<User, int> manager, string authenticationType)
        {
            return manager.CreateIdentityAsync(this, authenticationType);
        }
    }
}
